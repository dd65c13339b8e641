/*
 * Holds the whole set of phrase and autocorrect libraries and moves it to and from disk. Save
 * serializes the list with DataContractSerializer to indented XML, AES-encrypts those bytes and
 * stores them as a zip entry named "Libraries". Load reverses those steps, marks the list and
 * every library read-only when the file is, stores the path in settings and raises
 * LibrariesLoaded. CreateDummy builds a sample set in memory. PriorityUp and PriorityDown shift a
 * library's priority by one and move the neighbour holding that value the other way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Common.Logging;
using Ionic.Zip;
using WordExpander.Common;
using WordExpander.Properties;

namespace WordExpander.Model
{
    /// <summary>
    /// KnownType lets the serializer write and read the PhraseLibrary and AutoCorrectLibrary
    /// instances held in a list typed as Library.
    /// </summary>
    [KnownType(typeof(PhraseLibrary))]
    [KnownType(typeof(AutoCorrectLibrary))]
    public class Libraries : List< Library >
    {
        /// <summary>
        /// Set only by Load, from the file's read-only attribute; a list built in memory stays
        /// writable.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        public string FileName { get; private set; }

        /// <summary>
        /// Builds two phrase libraries and one autocorrect library with sample entries; nothing is
        /// read from or written to disk.
        /// </summary>
        public static Libraries CreateDummy()
        {
            var libs = new Libraries();
            var phraseLibrary = new PhraseLibrary { Name = "MT phrases" };
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "All the best,¶Your name", Shortcut = "all" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Best regards,¶Your name here", Shortcut = "br" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Favorite color - Manual Input", Shortcut = "color" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Feel free to contact us", Shortcut = "feel" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Formatted phrase", Shortcut = "form" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "I'm looking forward to your feedback", Shortcut = "feedback" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Languages - ManualInput (Choice)", Shortcut = "lang" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Patient Pain", Shortcut = "ppa" } );
			libs.Add(phraseLibrary);
			phraseLibrary = new PhraseLibrary { Name = "MT terms" };
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Questions", Shortcut = "questions" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Review of Systems", Shortcut = "ros" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Sign with random quote", Shortcut = "signq" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Thanks for", Shortcut = "tf" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Thanks for your business.", Shortcut = "tfyb" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Thanks for your consideration.", Shortcut = "tfyc" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Thanks for your feedback.", Shortcut = "tfyf" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Thanks for your help.", Shortcut = "tfyh" } );
			phraseLibrary.Phrases.Add( new PhraseReplacement { Phrase = "Today", Shortcut = "td" } );
			libs.Add(phraseLibrary);
			var autocorrectLibrary = new AutoCorrectLibrary { Name = "AutoCorrect EN" };
        	autocorrectLibrary.Autocorrects.Add(new AutoCorrection { Typo = "WAs", Correction = "Was" });
			autocorrectLibrary.Autocorrects.Add(new AutoCorrection { Typo = "RObert", Correction = "Robert" });
			autocorrectLibrary.Autocorrects.Add(new AutoCorrection { Typo = "Googel", Correction = "Google" });
			libs.Add(autocorrectLibrary);
            return libs;
        }

        /// <summary>
        /// Reads the zip, extracts the "Libraries" entry into memory, decrypts it into a second
        /// stream and then deserializes the XML. The entry name must match the one Save writes.
        /// </summary>
        public static Libraries Load(string fileName)
        {
            Logger.Write( "Load Libraries: " + fileName, TraceEventType.Information );
            Libraries libs = null;
            using ( var ms = new MemoryStream() )
            using ( var zip = ZipFile.Read( fileName ) )
            {
                var entry = zip["Libraries"];
                entry.Extract( ms );
                // Each stream is rewound after it is written, so the next step reads it from the
                // start.
                ms.Position = 0;
                using ( var decrypedStream = new MemoryStream() )
                {
                    EncryptionHelper.AesDecryption( ms.ToArray(), decrypedStream );
                    decrypedStream.Position = 0;
                    libs = null;
                    var serializer = new DataContractSerializer( typeof( Libraries ) );
                    using ( var reader = XmlReader.Create( decrypedStream ) )
                    {
                        libs = serializer.ReadObject( reader ) as Libraries;
                    }
                    // Read-only comes from the file attribute, not from the stored data, so the
                    // same file loads writable once the attribute is cleared.
                    libs.IsReadOnly = new FileInfo( fileName ).IsReadOnly;
                    foreach ( var library in libs ) library.IsReadOnly = libs.IsReadOnly;
                    libs.FileName = fileName;
                    // The path is stored in settings before LibrariesLoaded fires, so handlers
                    // already see the new selected file.
                    Settings.Default.SelectedDBFile = fileName;
                    if ( LibrariesLoaded != null ) LibrariesLoaded( libs );
                    return libs;
                }
            }
        }

        public void Save( string fileName )
        {
            Logger.Write( "BaseDirectory: " + AppDomain.CurrentDomain.BaseDirectory, TraceEventType.Information );
            Logger.Write( "Save Libraries: " + fileName, TraceEventType.Information );
            var serializer = new DataContractSerializer( typeof( Libraries ) );
            var xws = new XmlWriterSettings { Indent = true };
            using ( var ms = new MemoryStream() )
            {
                // The writer is disposed before ms is rewound, which flushes its buffered XML into
                // the stream.
                using ( var writer = XmlWriter.Create( ms, xws ) )
                {
                    serializer.WriteObject( writer, this );
                }
                ms.Position = 0;
                using ( var encryptedStream = new MemoryStream() )
				{
					EncryptionHelper.AesEncryption( ms.ToArray(), encryptedStream );
					using ( var zip = new ZipFile() )
					{
						encryptedStream.Position = 0;
						// The entry name "Libraries" is the one Load looks up.
						zip.AddEntry( "Libraries", encryptedStream );
						zip.Save( fileName );
					}
				}
            }
        }

        public static event LibrariesLoadedEventHandler LibrariesLoaded;

        /// <summary>
        /// With priorities 0, 1 and 2, moving the library at 2 sets the one at 1 to 2 and the
        /// selected library to 1. A library already holding the smallest value is left alone.
        /// </summary>
        public void PriorityUp( Library library )
        {
            if ( this.Count( l => l.Priority < library.Priority ) == 0 ) return;
            var nextLibrary = this.FirstOrDefault( l => l.Priority == library.Priority - 1 );
            // If no library holds the value just below, only the selected one moves; for example,
            // priorities 0 and 2 become 0 and 1.
            if ( nextLibrary != null )
                nextLibrary.Priority++;
            library.Priority--;
        }

        /// <summary>
        /// Mirror of PriorityUp: with priorities 0, 1 and 2, moving the library at 0 sets the one
        /// at 1 to 0 and the selected library to 1. The library holding the largest value is left
        /// alone.
        /// </summary>
        public void PriorityDown( Library library )
        {
            if ( this.Count( l => l.Priority > library.Priority ) == 0 ) return;
            var nextLibrary = this.FirstOrDefault( l => l.Priority == library.Priority + 1 );
            if ( nextLibrary != null )
                nextLibrary.Priority--;
            library.Priority++;
        }
    }
}
