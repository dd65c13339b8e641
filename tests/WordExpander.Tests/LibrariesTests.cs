using System;
using System.IO;
using System.Linq;
using WordExpander.Model;
using WordExpander.Properties;
using Xunit;

// The tests share Settings.Default, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WordExpander.Tests
{
	public class LibrariesTests
	{
		[Fact]
		public void SaveAndLoadRoundTripTheDataFile()
		{
			string file = Path.GetTempFileName();
			var libs = Libraries.CreateDummy();
			libs[0].IsEnabled = true;
			libs[0].Priority = 2;
			libs[2].Priority = 1;
			libs.Save(file);
			Libraries raised = null;
			LibrariesLoadedEventHandler handler = l => raised = l;
			Libraries.LibrariesLoaded += handler;

			Libraries loaded;
			try
			{
				loaded = Libraries.Load(file);
			}
			finally
			{
				Libraries.LibrariesLoaded -= handler;
			}

			Assert.Same(loaded, raised);
			Assert.Equal(file, Settings.Default.SelectedDBFile);
			Assert.Equal(file, loaded.FileName);
			Assert.False(loaded.IsReadOnly);
			Assert.Equal(libs.Select(l => l.Name + l.Priority + l.IsEnabled), loaded.Select(l => l.Name + l.Priority + l.IsEnabled));
			Assert.Equal(
				libs.OfType<PhraseLibrary>().SelectMany(l => l.Phrases).Select(p => p.Phrase + "|" + p.Shortcut + "|" + p.Description),
				loaded.OfType<PhraseLibrary>().SelectMany(l => l.Phrases).Select(p => p.Phrase + "|" + p.Shortcut + "|" + p.Description));
			Assert.Equal(
				((AutoCorrectLibrary)libs[2]).Autocorrects.Select(c => c.Typo + "|" + c.Correction),
				((AutoCorrectLibrary)loaded[2]).Autocorrects.Select(c => c.Typo + "|" + c.Correction));
		}

		[Fact]
		public void AReadOnlyFileLoadsReadOnlyLibraryByLibrary()
		{
			string file = Path.GetTempFileName();
			Libraries.CreateDummy().Save(file);
			new FileInfo(file).IsReadOnly = true;

			Libraries loaded = Libraries.Load(file);

			Assert.True(loaded.IsReadOnly);
			Assert.All(loaded, l => Assert.True(l.IsReadOnly));
		}

		[Fact]
		public void AFileThatIsNotADataFileThrowsAndIsNotRemembered()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "Description,Shortcut,\nHello,hi,\n");
			Settings.Default.SelectedDBFile = "remembered.wxp";

			Assert.ThrowsAny<Exception>(() => Libraries.Load(file));
			Assert.Equal("remembered.wxp", Settings.Default.SelectedDBFile);
		}

		[Fact]
		public void PriorityUpAndDownSwapNeighboursAndStopAtTheEnds()
		{
			var libs = Libraries.CreateDummy();
			for (int i = 0; i < libs.Count; i++) libs[i].Priority = i + 1;

			libs.PriorityUp(libs[1]);
			Assert.Equal(new[] { 2, 1, 3 }, libs.Select(l => l.Priority));
			libs.PriorityUp(libs[1]);
			Assert.Equal(new[] { 2, 1, 3 }, libs.Select(l => l.Priority));

			libs.PriorityDown(libs[0]);
			Assert.Equal(new[] { 3, 1, 2 }, libs.Select(l => l.Priority));
			libs.PriorityDown(libs[0]);
			Assert.Equal(new[] { 3, 1, 2 }, libs.Select(l => l.Priority));
		}

		[Fact]
		public void RecentFilesKeepEachFileOnceNewestFirst()
		{
			Settings.Default.RecentFiles = null;
			int updates = 0;
			EventHandler handler = (s, e) => updates++;
			RecentlyUsed.ListUpdated += handler;
			try
			{
				RecentlyUsed.UseNow("a.wxp");
				RecentlyUsed.UseNow("b.wxp");
				RecentlyUsed.UseNow("a.wxp");
				Assert.Equal(new[] { "a.wxp", "b.wxp" }, Settings.Default.RecentFiles.Cast<string>());

				RecentlyUsed.Remove("a.wxp");
				Assert.Equal(new[] { "b.wxp" }, Settings.Default.RecentFiles.Cast<string>());
				Assert.Equal(4, updates);
			}
			finally
			{
				RecentlyUsed.ListUpdated -= handler;
			}
		}
	}
}
