/*
 * Models a paged item list: Start creates a PagerView, subscribes to its page requests, and hands
 * each request's PagerEventArgs to the optional GetPageAction with OnGetPageRequestComplete as
 * callback. Clear and page handling need Start to have run, since Items is null before it.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using Zalnenor.Mpc.Collections;
using Zalnenor.Mpc.Events;
using Zalnenor.Mpc.States;

namespace Zalnenor.Mpc.Models
{
    public class PagerModel<ModelType, ItemType> : Model<ModelType> 
        where ModelType : PagerModel<ModelType, ItemType>
        where ItemType : class
    {
        #region Private fields

        private PagerView<ItemType> _items;

        #endregion

        #region Public properties

        public PagerView<ItemType> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged(m => m.Items);
            }
        }

        #endregion  

        #region Actions
        GetPageAction getPageAction;
        public GetPageAction GetPageAction { get { return getPageAction; } set { getPageAction = value; } } 
        #endregion
        #region Public methods

        public override void Start()
        {
            base.Start();
            // Each Start replaces the view and hooks only the new one; GetPageAction must be
            // assigned before Start to be given the Controller and started.
            Items = new PagerView<ItemType>();
            Items.GetPageRequest += OnGetPageRequest;
            if (GetPageAction != null)
            {
                GetPageAction.Controller = Controller;
                GetPageAction.Start();
            }
        }

        public virtual void Clear()
        {
            Items.Reset();
        }

        #endregion

        #region Private event handlers

        /// <summary>
        /// Without a GetPageAction, page requests are dropped and the completion hook never runs.
        /// </summary>
        private void OnGetPageRequest(object sender, PagerEventArgs e)
        {
            if (GetPageAction != null)
                GetPageAction.Execute(e, OnGetPageRequestComplete);
        }

        #endregion

        #region Protected handlers

        /// <summary>
        /// Empty by default; subclasses override it to act on the action's result.
        /// </summary>
        protected virtual void OnGetPageRequestComplete(ActionResult actionResult) { }

        #endregion
    }
}
