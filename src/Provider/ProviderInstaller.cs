/*
 * Registers the provider controller type when an install commits and unregisters it on rollback or
 * uninstall, using static methods of CaoManagedProvController. RunInstaller(true) lets installer
 * tools find this class.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;

namespace CaoProv.DORVATIX.VISACOM
{
	/// <summary>
	/// プロバイダ(dll)をレジストリに登録する
	/// </summary>
	[RunInstaller(true)]
	public class ProviderInstaller : Installer
	{
		public override void Commit(System.Collections.IDictionary stateSaver)
		{
			// Commit runs only after every install step succeeds, so a failed install never
			// registers anything.
			CaoManagedProvController.RegisterFunction(typeof(CaoManagedProvController));
		}

		public override void Rollback(System.Collections.IDictionary savedState)
		{
			CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
		}

		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
		}
	}
}//CaoProv.DORVATIX.VISACOM
