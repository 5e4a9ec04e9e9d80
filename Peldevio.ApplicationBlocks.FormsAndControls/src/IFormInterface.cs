/*
 * Declares what a wizard form, an application extension and a wizard page expose: a form reports
 * its name, return objects and whether it completed, and a page reports its name, initialisation,
 * focus, data processing, help text, locking and a completion object.
 */
namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Summary description for IFormInterface.
	/// </summary>
	public interface IPeldevioWizardForm 
	{
		
		object[] ReturnObjects { get; }
		bool SuccessfulCompletion { get; }
		string WizardName { get; }
	}

	public interface IPeldevioAppExtension
	{
		string ExtensionName { get; }
	}


	public interface IPeldevioWizardPage
	{
		bool Initialised { get; }
		string PageName { get; }

		void SetInitialFocus();
		bool ProcessData();
		void Initialise();
		string GetHelpString();
		string Purpose { get; }
		bool ProcessOnNext { get; }
		bool AllowContinueOnMissingData { get; }
		bool PageLocked { get; }
		object CompletionObject { get; }
	}
}
