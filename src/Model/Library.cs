using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using WordExpander.Common;
using System.Collections;
namespace WordExpander.Model
{
	[DataContract]
	public abstract class Library : BindableObject , IEditableObject
	{
		protected abstract IEnumerable<IReplacement> GetReplacements();

		public abstract int Import(string filename);

		public Library() {

		}

		public bool IsReadOnly
		{
			get { return Get(() => IsReadOnly); }
			set { Set(() => IsReadOnly, value); }
		}

		[DataMember]
		public string Name
		{
			get { return Get(() => Name); }
			set
			{
				string oldName = this.Name;
				Set(() => Name, value);
				if (value == string.Empty)
					Set(() => Name, (oldName != string.Empty) ? oldName : (IsPhraseLib ? "Phrases" : "Autocorrects"));
			}
		}
		
		[DataMember]
		public bool IsEnabled
		{
			get { return Get(() => IsEnabled); }
			set { Set(() => IsEnabled, value); }
		}

		[DataMember]
		public int Priority
		{
			get { return Get(() => Priority); }
			set { Set(() => Priority, value); }

		}

		public IEnumerable<IReplacement> Replacements { get { return this.GetReplacements(); } }
		
		public bool IsPhraseLib
		{
			get { return this is PhraseLibrary;}
		}

		#region IEditableObject Members

		public void BeginEdit()
		{
		}

		public void CancelEdit()
		{
		}

		public void EndEdit()
		{
		}

		#endregion
	}
}
