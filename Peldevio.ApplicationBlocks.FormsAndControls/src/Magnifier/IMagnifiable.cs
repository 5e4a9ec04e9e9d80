/*
 * Describes an item that can be magnified or recreated at a given factor, drawn, and shown through
 * a control, and that raises an event when its details change.
 */
using System.Windows;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls.Magnifier
{
	// declare our delegate
	public delegate void DetailsChangedDelegate(object sender);
	public interface IMagnifiable
	{
		void Magnify(double magnification);
		void Draw();
		void Recreate(double magnification);

		Control DisplayControl
		{get;}

		// declare the event
		event DetailsChangedDelegate DetailsChanged;	
	}
}
