using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Zalnenor.Mpc.Collections;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.ValidationServices;

namespace Zalnenor.Mpc.Models
{
	/// <summary>
	/// Represents a data object either within the context of a controller action or within a contoller's scope.
	/// </summary>
	/// <remarks>This class can be used to model an object that needs to be present for the lifetime of a controllers existance or within the context of a controllers action method.  It implements mechanisms for supporting thedirect manipulation model.  That is through notification of property setting events and change events</remarks>
	public class Model : INotifyPropertyChanged, IDisposable, INamedItem, INotifyDataErrorInfo
	{
		private readonly Dictionary<string, List<ValidationResult>> _validationResults = new Dictionary<string, List<ValidationResult>>();
		private readonly ObservableCollection<IVisualStateMap> _visualStateMapCollection = new ObservableCollection<IVisualStateMap>();
		private string _itemName = string.Empty;
		private bool _isValid = false;
		private IController _controller = null;
		private PropertyChangedEventHandler _explicitPropertyChanged;
		private System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> _errorChanged;

		/// <summary>
		/// Event allow subscribers to hook into the property changed notification feature provided by the M object.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				var propertyChanged = _explicitPropertyChanged;
				PropertyChangedEventHandler originalValue;
				do
				{
					originalValue = propertyChanged;
#pragma warning disable 0728
					var newValue = (PropertyChangedEventHandler)Delegate.Combine(originalValue, value);
#pragma warning restore 0728
					// Lock-free subscription: delegates are immutable, so a new combined delegate
					// is built and swapped in only if the field still holds the value it was built
					// from. If another thread changed the field in between, the loop retries with
					// the newer value.
					propertyChanged = System.Threading.Interlocked.CompareExchange(ref _explicitPropertyChanged, newValue, originalValue);
				} while (propertyChanged != originalValue);
			}

			remove
			{
				var propertyChanged = _explicitPropertyChanged;
				PropertyChangedEventHandler originalValue;
				do
				{
					originalValue = propertyChanged;
					var newValue = (PropertyChangedEventHandler)Delegate.Remove(originalValue, value);
					// Same compare-and-swap retry as in add, so concurrent removals and additions
					// are not lost.
					propertyChanged = System.Threading.Interlocked.CompareExchange(ref _explicitPropertyChanged, newValue, originalValue);
				} while (propertyChanged != originalValue);
			}
		}

		/// <summary>
		/// Returns an unsorted dictionary of validation collections.  Where the dictionary key is the property name and the collection 
		/// value is a collection of reasons for why the object is invalid.
		/// </summary>
		public Dictionary<string, List<ValidationResult>> ValidationResults { get { return _validationResults; } }

		/// <summary>
		/// Returns a flag indicating whether the object is valid
		/// </summary>
		public bool IsValid
		{
			get { return _isValid; }
			private set 
			{
				// Raising only on an actual change ends the recursion, because
				// RaisePropertyChanged can set IsValid, which raises "IsValid" again. The
				// "IsValid" notification therefore fires before the notification for the property
				// that caused it.
				if (_isValid != value)
				{
					_isValid = value;
					RaisePropertyChanged("IsValid");
				}
			}
		}

		/// <summary>
		/// Gets or sets an unique indexible key in string form, used by a controller when indexing this object
		/// </summary>
		public string ItemName
		{
			get { return _itemName; }
			set { _itemName = value; }
		}

		/// <summary>
		/// Gets the set of visual state maps that are used to notify the presenter (usually a view) of state changes.  These
		/// changes are treated as "invitations" in which a synchonization action would occur.
		/// </summary>
		public ObservableCollection<IVisualStateMap> VisualStateMaps
		{
			get { return _visualStateMapCollection; }
		}

		/// <summary>
		/// Gets the controller attached to this model item.
		/// </summary>
		protected IController Controller
		{
			get { return _controller; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Model()
		{
		}

		/// <summary>
		/// Raises a property changed value notification to all of the notification handlers subscribed to the property changed event.
		/// </summary>
		/// <param name="propertyName">The name of the property to issue a change notification for</param>
		/// <remarks>This methods will trigger validation on the given property name</remarks>
		protected void RaisePropertyChanged(string propertyName)
		{
			this.RaisePropertyChanged(propertyName, true);
		}

		/// <summary>
		/// Raises a property changed value notification to all of the notification handlers subscribed to the property changed event.
		/// </summary>
		/// <param name="propertyName">The name of the property to issue a change notification for</param>
		/// <param name="validate">Flag indicating whether the value should be validated</param>
		protected void RaisePropertyChanged(string propertyName, bool validate)
		{
			// The finally block makes sure change notifications and visual-state maps still run
			// when validation throws.
			try
			{
				if (!validate)
					return;

				var results = ValidationManager.Validate(this, new string[] { propertyName });
				if (results.Length > 0)
				{
					// Replaces, rather than appends to, any earlier results for this property.
					_validationResults[propertyName] = new List<ValidationResult>(results);
					this.IsValid = false;
				}
				else
				{
					if (_validationResults.ContainsKey(propertyName))
					{
						_validationResults.Remove(propertyName);
						// Validity is recomputed only when this property had recorded errors. A
						// property with no earlier entry leaves IsValid unchanged.
						this.IsValid = _validationResults.Count < 1;
					}
				}
			}
			finally
			{
				if (_explicitPropertyChanged != null)
					_explicitPropertyChanged(this, new PropertyChangedEventArgs(propertyName));

				if (_errorChanged != null)
					_errorChanged(this, new System.ComponentModel.DataErrorsChangedEventArgs(propertyName));

				OnInvokeVisualStateMapForPropertyChanged(propertyName);
			}
		}

		protected virtual void OnInvokeVisualStateMapForPropertyChanged(string propertyName)
		{
			// Visual-state maps are evaluated only after Start(controller) has attached a
			// controller. Changes made before then fire no maps.
			if (_controller != null)
			{
				// Calls from other threads re-post themselves onto the presenter's dispatcher and
				// run asynchronously.
				if (_controller.Presenter.Dispatcher.CheckAccess() == false)
				{
					_controller.Presenter.Dispatcher.BeginInvoke(() => OnInvokeVisualStateMapForPropertyChanged(propertyName));
				}
				else
				{
					// Maps must not be added to or removed from VisualStateMaps while this loop
					// runs, or the enumerator throws.
					using (var enumerator = _visualStateMapCollection.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							var visualStateMap = enumerator.Current;
							if (visualStateMap.Evaluate(_controller, this, propertyName) == true)
								visualStateMap.Execute(_controller);
						}
					}
				}
			}
		}

		public virtual void Start()
		{
		}

		public virtual void Stop()
		{
		}

		/// <summary>
		/// Starts the model.  This method should not be called by the presenter.  It is started and stopped automatically by the controller.
		/// 
		/// This method should undergo any post-creation and startup sequencing activities to get the model up and running.  In addition, external
		/// event listeners and the like should be created during this step.
		/// 
		/// The controller cannot return control to the caller until this action returns.  This method is meant to compliment the IDisposable pattern,
		/// in that the Stop method we release any event listeners that we might have during object construction.
		/// </summary>
		/// <param name="controller">The controller to link the model to</param>
		internal void Start(IController controller)
		{
			// The controller is assigned before the virtual Start runs, so overrides can already
			// use Controller.
			this._controller = controller;
			this.Start();
		}

		/// <summary>
		/// Invokes the validations over the given model
		/// </summary>
		public void Validate()
		{
			// Clearing first drops errors for properties that now pass, so only the results of
			// this run remain.
			var clearedProperties = new List<string>(_validationResults.Keys);
			_validationResults.Clear(); //Reset all of the validation rules so they can be rechecked.

			var results = ValidationManager.Validate(this, new string[] { });
			foreach (var validationResult in results)
			{
				// Groups the flat result list by property name, one list per property.
				if (_validationResults.ContainsKey(validationResult.Property) == false)
					_validationResults.Add(validationResult.Property, new List<ValidationResult>());

				_validationResults[validationResult.Property].Add(validationResult);
			}

			//Set the validity flag
			this.IsValid = _validationResults.Count < 1;

			//Raise the event for each property being tested
			if (_errorChanged != null)
			{
				// ErrorsChanged is raised for properties that have errors after this run, and for
				// those whose earlier errors this run cleared.
				foreach (var key in _validationResults.Keys)
				{
					_errorChanged(this, new System.ComponentModel.DataErrorsChangedEventArgs(key));
				}

				foreach (var key in clearedProperties)
				{
					if (_validationResults.ContainsKey(key) == false)
						_errorChanged(this, new System.ComponentModel.DataErrorsChangedEventArgs(key));
				}
			}
		}

		/// <summary>
		/// Releases all of the resources that were occupied by the model.  After calling this method, 
		/// the model should be deemed unusable
		/// 
		/// This method should be override by a model to provide resource releasing activities.
		/// </summary>
		public virtual void Dispose()
		{
		}

		#region Implementation of INotifyDataErrorInfo

		/// <summary>
		/// Event raised when a validation error occurs or changes
		/// </summary>
		public event System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged
		{
			add
			{
				var changed = _errorChanged;
				System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> originalValue;
				do
				{
					originalValue = changed;
#pragma warning disable 0728
					var newValue = (System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs>)Delegate.Combine(originalValue, value);
#pragma warning restore 0728
					changed = System.Threading.Interlocked.CompareExchange(ref _errorChanged, newValue, originalValue);
				} while (changed != originalValue);
			}
			remove
			{
				var changed = _errorChanged;
				System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> originalValue;
				do
				{
					originalValue = changed;
					var newValue = (EventHandler<DataErrorsChangedEventArgs>)Delegate.Remove(originalValue, value);
					changed = System.Threading.Interlocked.CompareExchange(ref _errorChanged, newValue, originalValue);
				} while (changed != originalValue);
			}
		}

		/// <summary>
		/// Gets the validation errors for a specified property or for the entire entity.
		/// </summary>
		/// <param name="propertyName">The name of the property to retrieve validation errors for; or null or System.String.Empty to retrieve entity-level errors.</param>
		/// <returns>The validation errors for the property or entity.</returns>
		System.Collections.IEnumerable System.ComponentModel.INotifyDataErrorInfo.GetErrors(string propertyName)
		{
			//Return the error string enumerable instead of Validation object enumerable.
			System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

			// A null or unknown property name yields an empty array. Entity-level errors are not
			// collected under null.
			if (propertyName != null && _validationResults.ContainsKey(propertyName))
			{
				foreach (var validationResult in this.ValidationResults[propertyName])
					errors.Add(validationResult.Reason);
			}

			// Bound views receive the Reason strings, not the ValidationResult objects.
			return errors.ToArray();
		}

		/// <summary>
		/// Gets a value that indicates whether the entity has validation errors.
		/// </summary>
		bool System.ComponentModel.INotifyDataErrorInfo.HasErrors
		{
			get
			{
				// IsValid starts as false, so HasErrors reports true until a validation finds no
				// errors.
				return !this.IsValid;
			}
		}

		#endregion
	}
}
