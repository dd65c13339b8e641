/*
 * A serializable pair mapping a typo to its correction. It is matched exactly against typed input
 * and case-insensitively against search text.
 */
using System.Runtime.Serialization;
using WordExpander.Common;

namespace WordExpander.Model
{
	[DataContract]
	public class AutoCorrection : Entity, IReplacement
	{
		[DataMember]
		public string Typo
		{
			get { return Get( () => Typo, string.Empty ); }
			set { Set( () => Typo, value ); }
		}

		[DataMember]
		public string Correction
		{
			get { return Get( () => Correction, string.Empty ); }
			set { Set( () => Correction, value ); }
		}

		public void CopyTo( IReplacement target )
		{
			// Targets that are not AutoCorrection are left unchanged.
			var autoCorrection = target as AutoCorrection;
			if ( autoCorrection != null )
			{
				autoCorrection.Correction = Correction;
				autoCorrection.Typo = Typo;
			}
		}

		public bool Fits( string input, string lowerInput )
		{
			// The comparison is exact and case-sensitive, and lowerInput is ignored, so a Typo of
			// "WAs" fits "WAs" but not "was".
			return Typo.Equals( input );
		}

		/// <summary>
		/// The search text is lower case; typo and correction are compared lower-cased.
		/// </summary>
		public bool IsMatch( string lowerSearchText )
		{
			return Typo.ToLower().Contains( lowerSearchText ) || Correction.ToLower().Contains( lowerSearchText );
		}

		public bool IsEmpty()
		{
			return string.IsNullOrEmpty( Typo ) && string.IsNullOrEmpty( Correction );
		}
	}
}
