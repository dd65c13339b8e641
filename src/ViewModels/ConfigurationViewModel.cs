/*
 * Backs the settings window by exposing the default application settings and the keys that can be
 * chosen as the confirmation key. The constructor saves the current settings first, so the Reload
 * run by CancelConfig returns to that state. SaveConfig copies the chosen key back into settings.
 * It then adds or removes the Windows startup registry value according to RunOnWindowsStartup.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Input;
using Common.Keyboard;
using Microsoft.Win32;
using WordExpander.Common;
using WordExpander.Properties;

namespace WordExpander.ViewModels
{
	internal class ConfigurationViewModel : BindableObject
	{
		public ConfigurationViewModel()
		{
			// Persisting first means a later Reload discards only the changes made while this view
			// model is open.
			Settings.Save();
			ConfirmationKeys = new ObservableCollection< string >();
			ConfirmationKeys.Add("Shift");
			// Apart from "Shift", entries are WPF Key enum names as text; for example, Key.F1
			// gives "F1".
			ConfirmationKeys.Add(Key.F1.ToString());
			ConfirmationKeys.Add(Key.F2.ToString());
			ConfirmationKeys.Add(Key.F3.ToString());
			ConfirmationKeys.Add(Key.F4.ToString());
			ConfirmationKeys.Add(Key.F5.ToString());
			ConfirmationKeys.Add(Key.F6.ToString());
			ConfirmationKeys.Add(Key.F7.ToString());
			ConfirmationKeys.Add(Key.F8.ToString());
			ConfirmationKeys.Add(Key.F9.ToString());
			ConfirmationKeys.Add(Key.F10.ToString());
			ConfirmationKeys.Add(Key.F11.ToString());
			ConfirmationKeys.Add(Key.F12.ToString());
			ConfirmationKeys.Add(Key.Home.ToString());
			ConfirmationKeys.Add(Key.End.ToString());
			ConfirmationKeys.Add(Key.Left.ToString());
			ConfirmationKeys.Add(Key.Right.ToString());
			ConfirmationKeys.Add(Key.Return.ToString());
			ConfirmationKeys.Add(Key.Space.ToString());
			ConfirmationKeys.Add(Key.Tab.ToString());
			// The selection starts from the saved key and is written back only by SaveConfig.
			ConfirmKeyAsKey = Settings.ConfirmationKey;
			CancelConfig = new RelayCommand(o=>Settings.Reload());
			SaveConfig = new RelayCommand(o=>
			{
				Settings.ConfirmationKey = ConfirmKeyAsKey;
				RunOnWindowStartup(Settings.RunOnWindowsStartup);
			});
			SetDefaultLeadingDelimiterCommand = new RelayCommand(o=>
			{
				Settings.LeadingDelimiters = "<{[(\"'";
			});
			SetDefaultTrailingDelimiterCommand = new RelayCommand(o=>
			{
				Settings.TrailingDelimiters = ">:;,.?!-)]}\"'";
			});
		}

		/// <summary>
		/// Sets or removes the "WordExpander" value under the current user's Run key. When run is
		/// true, the value holds this executable's path. Deleting passes false, so a missing value
		/// raises no error.
		/// </summary>
		public void RunOnWindowStartup(bool run)
		{
			var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
			if (run == true)
				key.SetValue("WordExpander", System.Windows.Forms.Application.ExecutablePath);
			else
				key.DeleteValue("WordExpander", false);
			key.Close();
		}

		public Settings Settings
		{
			get { return Settings.Default; }
		}

		public ObservableCollection< string > ConfirmationKeys
		{
			get { return Get( () => ConfirmationKeys ); }
			private set { Set( () => ConfirmationKeys, value ); }
		}

		public string ConfirmKeyAsKey
		{
			get { return Get( () => ConfirmKeyAsKey ); }
			set
			{
				Set( () => ConfirmKeyAsKey, value );
				// Picking Tab turns DetectTAB off, and choosing another key later does not turn it
				// back on.
				if (value == "Tab")
				{
					Settings.DetectTAB = false;
				}
			}
		}

		public ICommand CancelConfig { get; set; }
		public ICommand SaveConfig { get; set; }
		public ICommand SetDefaultLeadingDelimiterCommand { get; set; }
		public ICommand SetDefaultTrailingDelimiterCommand { get; set; }
	}
}
