using System;
using System.Collections;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Encapsulates a pair of related <see cref="TControllerDetails"/> and <see cref="TControllerPort"/> pair.
	/// </summary>
	public class TControllerPortPair
	{
		#region Fields
		/// <summary>
		/// The related <see cref="TControllerDetails"/> object.
		/// </summary>
		public TControllerDetails ControllerDetails;
		/// <summary>
		/// The related <see cref="TControllerPort"/> object.
		/// </summary>
		public TControllerPort Port;			
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new instance of <see cref="TControllerPortPair"/> encapsulating the two supplied objects.
		/// </summary>
		/// <param name="controllerDetails">The <see cref="TControllerDetails"/> object to encapsulate.</param>
		/// <param name="controllerPort">The <see cref="TControllerPort"/> object to encapsulate.</param>
		public TControllerPortPair(TControllerDetails controllerDetails, TControllerPort controllerPort)
		{
			ControllerDetails = controllerDetails;
			Port			  = controllerPort;
		}
		#endregion

		#region Static Methods	

		/// <summary>
		/// Searches through the set of known controllers and ports for those with a source with a supplied
		/// model name and returns a new <see cref="ArrayList"/> of <see cref="TControllerPortPair"/>.
		/// </summary>
		/// <param name="model">The source model name to search for.</param>
		/// <returns>An <see cref="ArrayList"/> of <see cref="TControllerPortPair"/>.</returns>
		public static ArrayList FindControllersContainingSource(string model)
		{
			ArrayList controllers   = new ArrayList();
			ArrayList foundPairs    = new ArrayList();
			ArrayList checkedModels = new ArrayList();

			// First create a detailed list of controllers
			foreach (TProductDetails.ItemTypes type in TProducts.Instance.TypesInFactory(TProductDetails.ItemTypes.Driver))
			{
				foreach (TProductDetails detail in TProducts.Instance.GetProductsOfType(type).Values)
				{
					// A product listed under more than one controller type is built only once,
					// keyed by product name.
					if (! checkedModels.Contains(detail.ProductName))
					{
						TControllerDetails controllerDetails = TControllerFactory.Instance.CreateControllerDetails(detail);
						controllers.Add(controllerDetails);
						checkedModels.Add(detail.ProductName);
					}
				}
			}

			// Now see if any of the controllers port uses the supplied source
			foreach (TControllerDetails controllerDetails in controllers)
			{
				foreach (TControllerPort port in controllerDetails.ControllerPorts)
				{
					// Ports without a source are skipped; a controller with several matching ports
					// yields one pair per port.
					if ((port.Source != null) && (port.Source.SourceDetails.SourceModel == model))
					{
						TControllerPortPair controllerPair = new TControllerPortPair(controllerDetails, port);
						foundPairs.Add(controllerPair);
					}
				}
			}

			return foundPairs;
		}

		/// <summary>
		/// Applies the supplied <see cref="TSourceDetails"/> changes to the sources of the elements in the
		/// supplied set of controllers, keeping each source's name and mode settings.
		/// </summary>
		/// <param name="controllers">An <see cref="ArrayList"/> of <see cref="TControllerPortPair"/> to update.</param>
		/// <param name="source">The changed source definition.</param>
		/// <param name="originalModes">The mode names of the source before it was changed.</param>
		public static void ApplySourceChangesToControllers(ArrayList controllers, TSourceDetails source, ArrayList originalModes)
		{
			// First remove all the old controllers from the list of known controllers
			foreach (TControllerPortPair pair in controllers)
			{
				// Controllers are removed before their sources change and added back afterwards; a
				// controller with several matching ports is removed and added once per pair.
				if (pair.Port.Source != null)
				{
					TControllerFactory.Instance.RemoveController(pair.ControllerDetails.ProductName);
				}
			}

			// Changed the configuration all the sources
			foreach (TControllerPortPair pair in controllers)
			{
				if (pair.Port.Source != null)
				{
					TSourceDetails newDetails = source.Clone();
					TSourceDetails origDetails = pair.Port.Source.SourceDetails;

					// The port's own source name survives; every other field except the mode
					// states comes from the new definition.
					newDetails.SourceName = origDetails.SourceName;
					// Modes are matched by position, not by name: originalModes[i] is read from
					// the old details and its state is given to the i-th new mode.
					int count=0;
					foreach (string mode in newDetails.ModesList)
					{
						// If the new list has more modes than originalModes, or a lookup throws,
						// the exception is dropped and that mode keeps the state cloned from
						// source. With old modes A,B and new A,B,C, mode C keeps its state from
						// source.
						try
						{
							if (origDetails.GetModeSetting((string)originalModes[count])) 
							{
								newDetails.SetModeOn(mode);
							}
							else
							{
								newDetails.SetModeOff(mode);
							}
						}
						catch (Exception)
						{}
						count++;
					}

					pair.Port.Source.SourceDetails = newDetails;    
				}
			}

			// Now add the new controller definitions to the list of known controllers
			foreach (TControllerPortPair pair in controllers)
			{
				if (pair.Port.Source != null)
				{
					TControllerFactory.Instance.AddController(pair.ControllerDetails);
				}
			}
		}

		/// <summary>
		/// Removes sources from controllers which can no longer be selected because of their <see cref="IsAllowedInLocal"/> or
		/// <see cref="IsAllowedInMain"/> property values.
		/// </summary>
		/// <param name="controllers">The set of controllers to be processed.</param>
		/// <param name="sourceAllowedInMain">Current value of <see cref="IsAllowedInMain"/> for the source.</param>
		/// <param name="sourceAllowedInLocal">Current value of <see cref="IsAllowedInLocal"/> for the source.</param>
		public static void DeleteSourcesNotSelectable(ArrayList controllers, bool sourceAllowedInMain, bool sourceAllowedInLocal)
		{
			foreach (TControllerPortPair pair in controllers)
			{
				// A source is dropped when the controller allows local use but the source no
				// longer does, or the same for main use.
				if ((pair.ControllerDetails.IsAllowedInLocal && !sourceAllowedInLocal) || (pair.ControllerDetails.IsAllowedInMain && !sourceAllowedInMain))
				{
					pair.Port.Source = null;
				}
			}

			foreach(TControllerPortPair pair in controllers)
			{
				// This also takes in pairs whose source was already null on entry, so they are
				// removed and added back too.
				if (pair.Port.Source == null)
				{
					TControllerFactory.Instance.RemoveController(pair.ControllerDetails.ProductName);
				}
			}

			foreach (TControllerPortPair pair in controllers)
			{
				if (pair.Port.Source == null)
				{
					TControllerFactory.Instance.AddController(pair.ControllerDetails);
				}
			}
		}
		#endregion
	}
}
