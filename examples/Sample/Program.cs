/*
 * Runs the library end to end without a browser. It builds a person model and a paged names model,
 * two states and a controller, then hands the controller to a presenter, which starts it in the
 * first state added. The command-line name and e-mail are put on the model and validated, and then
 * the Submit button found in the Edit content is clicked. The state that results decides what is
 * printed. The names are then printed page by page until the paged view reports no next page.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zalnenor.Mpc;
using Zalnenor.Mpc.Collections;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.Events;
using Zalnenor.Mpc.Models;
using Zalnenor.Mpc.Parameters;
using Zalnenor.Mpc.Presenters;
using Zalnenor.Mpc.States;
using Zalnenor.Mpc.ValidationServices.Attributes;

namespace Sample
{
    /// <summary>
    /// Plays the Silverlight host: a form that moves from "Edit" to "Done" when its model is
    /// valid, then a list read page by page.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Exactly two arguments are needed, the name and the e-mail; any other count prints
            // the usage and returns before anything is built.
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: dotnet run --project examples/Sample -- NAME EMAIL");
                return;
            }

            // The host's values, which the plug-in would give the application.
            var application = new Application();
            application.Host.Source = new Uri("http://localhost/Sample.xap");
            // The same key is read back below as the page size, and int.Parse throws there if the
            // value is not a whole number.
            application.Host.InitParams["PageSize"] = "2";

            // Every ItemName must be non-empty, or adding the item to the controller's
            // NamedItemCollection throws NamedItemException.
            var person = new PersonModel { ItemName = "Person" };
            var names = new NamesModel { ItemName = "Names", GetPageAction = new GetNamesPageAction() };

            var edit = new State
            {
                ItemName = "Edit",
                ContentDefinition = new ContentDefinition
                {
                    Content = () => new StackPanel
                    {
                        Children = { new StateActionHyperLinkButton { Name = "SubmitButton", StateActionItemName = "Submit" } }
                    }
                }
            };
            // ModelItemName and NextStateItemName are looked up by name, so they must match the
            // ItemNames given to the person model and to the Done state.
            edit.StateActions.Add(new NoOperationStateAction { ItemName = "Submit", ModelItemName = "Person", NextStateItemName = "Done" });

            var done = new State
            {
                ItemName = "Done",
                ContentDefinition = new ContentDefinition { Content = () => new StackPanel() }
            };

            var controller = new Controller();
            controller.Models.Add(person);
            controller.Models.Add(names);
            // Order matters: Start enters States[0], so Edit is added before Done.
            controller.States.Add(edit);
            controller.States.Add(done);

            // Giving the controller to the presenter starts it in its first state, "Edit".
            var presenter = new Presenter();
            // The property's change callback calls Controller.Start, which starts the models and
            // state actions and then enters Edit, so everything must be in the collections before
            // this line.
            presenter.Controller = controller;

            person.Name = args[0];
            person.Email = args[1];
            person.Validate();

            presenter.RaiseLoaded();
            // The button is looked up by its Name in the current state's content. If that content
            // is not a FrameworkElement, the lookup gives null, the cast keeps null and RaiseClick
            // throws NullReferenceException.
            var button = (StateActionHyperLinkButton)presenter.GetCurrentStateTemplateChild("SubmitButton");
            button.RaiseClick();

            if (controller.CurrentState.ItemName == "Edit")
            {
                Console.WriteLine("Still in Edit:");
                foreach (var results in person.ValidationResults.Values)
                {
                    foreach (var result in results)
                        Console.WriteLine("  " + result.Reason);
                }
            }
            else
            {
                Console.WriteLine("Reached " + controller.CurrentState.ItemName);
            }

            // Setting the pager asks for the first page at once, so its size is set before.
            int pageSize = int.Parse(InitParameters.GetCurrent()["PageSize"]);
            names.Items.Pager = new Pager(typeof(string)) { PageSize = pageSize };
            var pages = (IPagedCollectionView)names.Items;
            do
            {
                // PageIndex is zero-based, hence the +1.
                Console.WriteLine("Page {0} of {1}: {2}", names.Items.PageIndex + 1, names.Items.Pager.PageCount, string.Join(", ", names.Items));
            }
            while (pages.MoveToNextPage());
        }
    }

    public class PersonModel : Model<PersonModel>
    {
        private string _name;
        private string _email;

        /// <summary>
        /// If the attribute keeps ValidationAttribute's FormatMessage, {0} becomes the property
        /// name, giving "Name is required."
        /// </summary>
        [RequiredString(MessageFormat = "{0} is required.")]
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged(m => m.Name); }
        }

        [RequiredEmailAddress(MessageFormat = "{0} is not an e-mail address.")]
        public string Email
        {
            get { return _email; }
            set { _email = value; RaisePropertyChanged(m => m.Email); }
        }
    }

    public class NamesModel : PagerModel<NamesModel, string>
    {
        protected override void OnGetPageRequestComplete(ActionResult actionResult)
        {
            // A failed request leaves the page as it was. A successful one carries the string[]
            // that GetNamesPageAction puts in Result.
            if (actionResult.Successful)
                Items.FillCurrentPage((string[])actionResult.Result);
        }
    }

    /// <summary>
    /// Serves the pages from a list in memory, where an app would call its service.
    /// </summary>
    public class GetNamesPageAction : GetPageAction
    {
        private static readonly string[] AllNames = { "Ann", "Ben", "Cho", "Dev", "Eva" };

        protected override void OnExecute(PagerEventArgs pagerEventArgs)
        {
            var pager = pagerEventArgs.Pager;
            // Count is set to the full total, 5, on every request.
            pager.Count = AllNames.Length;
            // With a page size of 2, index 0 gives Ann, Ben and index 1 gives Cho, Dev. Index 2
            // skips 4 names and takes what is left, so only Eva. An index past the end gives an
            // empty array.
            var page = AllNames.Skip(pager.CurrentPageIndex * pager.PageSize).Take(pager.PageSize).ToArray();
            // Finish runs OnFinish and then hands this result to the callback passed to Execute.
            Finish(new ActionResult { Successful = true, Result = page });
        }
    }
}
