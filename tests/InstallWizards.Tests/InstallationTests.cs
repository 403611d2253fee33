using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The tests share one display for the program's message boxes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InstallWizards.Tests
{
	/// <summary>
	/// Starts the real InstallWizards.exe under mono, as a user would, on the Visual Studio .NET 2003
	/// stand-in that stubs/vs2003.sh lays out in a temporary folder.
	/// </summary>
	public class InstallationTests : IDisposable
	{
		private static readonly string Root = FindRoot();
		private static readonly string[] Wizards = { "RADvolutionWinFormWizard", "RADvolutionWinApplicationFormWizard" };

		/// <summary>
		/// Per language: its folder, wizards folder, project items folder, general and UI item list.
		/// </summary>
		private static readonly string[] CSharp = { "VC#", "VC#Wizards", "CSharpProjectItems", "LocalProjectItems/LocalProjectItems.vsdir", "LocalProjectItems/UI/ui.vsdir" };
		private static readonly string[] VB = { "VB7", "VBWizards", "VBProjectItems", "Local Project Items/LocalProjectItems.vsdir", "Local Project Items/UI/LocalUIProjectItems.vsdir" };
		private static readonly string[] JSharp = { "VJ#", "vjsharpwizards", "VJSharpProjectItems", "localprojectitems/localprojectitems.vsdir", "localprojectitems/UI/ui.vsdir" };

		private readonly string folder = Path.Combine(Path.GetTempPath(), "InstallWizards." + Guid.NewGuid().ToString("N"));

		public InstallationTests() => Execute("bash", Path.Combine(Root, "stubs", "vs2003.sh"), folder);

		public void Dispose() => Directory.Delete(folder, true);

		private string Package => Path.Combine(folder, "Temporary");

		[Fact]
		public void NoArgumentShowsHelpAndChangesNothing()
		{
			string before = Snapshot();
			Run(Package, "Information");
			Assert.Equal(before, Snapshot());
		}

		[Fact]
		public void MissingInstallDirectoryShowsErrorAndChangesNothing()
		{
			string values = Path.Combine(folder, "registry/LocalMachine/software/microsoft/visualstudio/7.1/values.xml");
			File.WriteAllText(values, File.ReadAllText(values).Replace("/VS\\", "/Missing\\"));
			string before = Snapshot();
			Run(Package, "Error", "/i");
			Assert.Equal(before, Snapshot());
		}

		[Fact]
		public void MissingRegistryKeyEndsSilentlyAndChangesNothing()
		{
			Directory.Delete(Path.Combine(folder, "registry"), true);
			string before = Snapshot();
			Run(Package, null, "/i");
			Assert.Equal(before, Snapshot());
		}

		[Fact]
		public void InstallFromWorkingDirectory()
		{
			string vsz = Path.Combine(Package, "ProjectItems", "VB7", Wizards[0] + ".vsz");
			File.Move(vsz, vsz + ".aside");
			Run(Package, "Error", "/i");
			Assert.True(Directory.Exists(Package), "a failed copy deleted the source");
			File.Move(vsz + ".aside", vsz);
			Run(Package, null, "/i");
			foreach (string[] language in new[] { CSharp, VB, JSharp })
				AssertInstalled(language, 1);
			Assert.False(Directory.Exists(Package));
		}

		[Fact]
		public void InstallFromFolderTwiceAddsNoSecondRowAndOverwritesFiles()
		{
			string second = SecondPackage();
			Run(folder, null, "/i", Package + "\\");
			string changed = Path.Combine(second, "Wizards", "VB7", Wizards[0], "Templates", "Form.txt");
			File.WriteAllText(changed, "changed");
			Run(folder, null, "/i", second + "\\");
			foreach (string[] language in new[] { CSharp, VB, JSharp })
				AssertInstalled(language, 1);
			Assert.Equal("changed", File.ReadAllText(Path.Combine(Installed(VB), Wizards[0], "Templates", "Form.txt")));
			Assert.False(Directory.Exists(Package) || Directory.Exists(second));
		}

		[Fact]
		public void DeInstallRemovesWizardsRowsAndLicenceFiles()
		{
			string second = SecondPackage();
			Run(folder, null, "/i", second);
			Run(folder, null, "/d", second);
			foreach (string[] language in new[] { CSharp, VB, JSharp })
				AssertInstalled(language, 0);
			Run(folder, null, "/d", Package);
			Assert.False(File.Exists(Path.Combine(Package, "RADvolution.lic")));
			Assert.True(File.Exists(Path.Combine(Package, "ReadMe.txt")));
		}

		[Fact]
		public void RowsAreWrittenOnlyWhenBothListsExist()
		{
			File.Delete(List(CSharp, 3));
			File.Delete(List(VB, 4));
			string csharpUI = File.ReadAllText(List(CSharp, 4));
			string vbGeneral = File.ReadAllText(List(VB, 3));
			Run(Package, null, "/i");
			AssertCopied(CSharp, true);
			AssertCopied(VB, true);
			Assert.Equal(csharpUI, File.ReadAllText(List(CSharp, 4)));
			Assert.Equal(vbGeneral, File.ReadAllText(List(VB, 3)));
			Assert.False(File.Exists(List(CSharp, 3)) || File.Exists(List(VB, 4)));
		}

		/// <summary>
		/// Each wizard's folder, with its files and nested file, and its .vsz file are in place, or all gone.
		/// </summary>
		private void AssertCopied(string[] language, bool copied)
		{
			foreach (string wizard in Wizards)
			{
				Assert.Equal(copied, Directory.Exists(Path.Combine(Installed(language), wizard)));
				Assert.Equal(copied, File.Exists(Path.Combine(folder, "VS", language[0], language[2], wizard + ".vsz")));
				if (copied)
				{
					Assert.True(File.Exists(Path.Combine(Installed(language), wizard, "default.js")));
					Assert.True(File.Exists(Path.Combine(Installed(language), wizard, "Templates", "Form.txt")));
				}
			}
		}

		/// <summary>
		/// Both item lists hold each wizard's row the given number of times, beside their own row, and
		/// the wizards' files are in place while there are rows and gone without them.
		/// </summary>
		private void AssertInstalled(string[] language, int rows)
		{
			AssertCopied(language, rows > 0);
			foreach (string wizard in Wizards)
			{
				Assert.Equal(rows, File.ReadAllLines(List(language, 3)).Count(line => line.StartsWith("..\\" + wizard + ".vsz|")));
				Assert.Equal(rows, File.ReadAllLines(List(language, 4)).Count(line => line.StartsWith("..\\..\\" + wizard + ".vsz|")));
			}
			Assert.Contains("..\\Own.vsz|", File.ReadAllText(List(language, 3)));
			Assert.Contains("..\\..\\Own.vsz|", File.ReadAllText(List(language, 4)));
		}

		private string Installed(string[] language) => Path.Combine(folder, "VS", language[0], language[1]);

		private string List(string[] language, int index) => Path.Combine(folder, "VS", language[0], language[2], language[index]);

		/// <summary>
		/// Lays out a second stand-in below the first and returns its fresh package.
		/// </summary>
		private string SecondPackage()
		{
			Execute("bash", Path.Combine(Root, "stubs", "vs2003.sh"), Path.Combine(folder, "Second"));
			return Path.Combine(folder, "Second", "Temporary");
		}

		/// <summary>
		/// Every folder and file of the stand-in but its registry, with the files' text.
		/// </summary>
		private string Snapshot() => string.Join("\n", Directory.GetFileSystemEntries(folder, "*", SearchOption.AllDirectories)
			.Where(path => !path.StartsWith(Path.Combine(folder, "registry")))
			.OrderBy(path => path, StringComparer.Ordinal)
			.Select(path => File.Exists(path) ? path + ": " + File.ReadAllText(path) : path));

		/// <summary>
		/// Runs the program and, when a title is given, waits for its message box and closes it. A
		/// program that crashes, or is still running after 30 seconds and is killed, fails the test.
		/// </summary>
		private void Run(string workingDirectory, string dialogTitle, params string[] arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono") { WorkingDirectory = workingDirectory };
			start.ArgumentList.Add(Path.Combine(Root, "src", "bin", "Debug", "net48", "InstallWizards.exe"));
			foreach (string argument in arguments)
				start.ArgumentList.Add(argument);
			start.Environment["MONO_IOMAP"] = "all";
			start.Environment["MONO_REGISTRY_PATH"] = Path.Combine(folder, "registry");

			using (Process process = Process.Start(start))
			{
				try
				{
					if (dialogTitle != null)
					{
						string window = Execute("timeout", "20", "xdotool", "search", "--sync", "--name", "^" + dialogTitle + "$").Split('\n')[0];
						Execute("xdotool", "key", "--window", window, "Return");
					}
					Assert.True(process.WaitForExit(30000), "the program did not end in time");
					Assert.Equal(0, process.ExitCode);
				}
				finally
				{
					if (!process.HasExited)
						process.Kill(true);
				}
			}
		}

		private static string Execute(string fileName, params string[] arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo(fileName) { RedirectStandardOutput = true };
			foreach (string argument in arguments)
				start.ArgumentList.Add(argument);
			using (Process process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, fileName + " " + string.Join(" ", arguments) + " failed");
				return output;
			}
		}

		private static string FindRoot()
		{
			DirectoryInfo directory = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(directory.FullName, "stubs", "vs2003.sh")))
				directory = directory.Parent;
			return directory.FullName;
		}
	}
}
