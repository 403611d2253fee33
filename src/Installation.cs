/*
 * Installs or removes a set of Visual Studio item wizards, chosen by a /i or /d switch on the
 * command line and an optional source folder. Main finds the Visual Studio root from the registry,
 * then calls InstallWizard once for each wizard and language. Each call copies or deletes the
 * wizard folder and its .vsz file, and adds or removes the matching rows in two .vsdir files. The
 * static action field is set once in Main and steers every later step. Any copy failure sets
 * copyFailed, which then decides whether Main deletes the source tree. Errors are shown in message
 * boxes and the run goes on.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace InstallWizards
{
	public class Installation
	{
		public enum VSLanguages
		{
			VB,
			CSharp,
			JSharp,
			VC
		}

		public enum VSVersions
		{
			VS2002,
			VS2003,
			None
		}

		public enum Action
		{
			Install,
			DeInstall,
			Help
		}

		/// <summary>
		/// Stays Help unless the first argument is exactly /i or /d; Main and InstallWizard read it
		/// to choose between copying and deleting.
		/// </summary>
		private static Action action = Action.Help;

		/// <summary>
		/// Set when a wizard folder or .vsz file could not be copied, so the source is kept.
		/// </summary>
		private static bool copyFailed = false;

		[STAThread]
		private static void Main()
		{
			string[] CommandLineArguments = System.Environment.GetCommandLineArgs();

			// Any other first argument, including other casing such as /I, leaves action at Help
			// and shows the text below.
			if (CommandLineArguments.Length > 1 && CommandLineArguments[1].Length > 0)
				switch (CommandLineArguments[1])
				{
					case "/i":
						action = Action.Install;
						break;
					case "/d":
						action = Action.DeInstall;
						break;
				}

			if (action == Action.Help)
			{
				string HelpText = @"
InstallWizards Help
-------------------

(C)opyright 2004 by MiveLin

InstallWizards (de)installs RADvolution Designer 2004 wizards.

How to?
Install the wizards: InstallWizards /i 

Install the wizards from a specific folder: InstallWizards /i <FullPathNameOfSpecificFolder>

e.g. InstallWizards /i ""c:\Program Files\MiveLin\RADvolution\Temporary

DeInstall the wizards: InstallWizards /d

Before using, close all open instances of Microsoft Visual Studio.";
				MessageBox.Show(HelpText, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			VSVersions vsVersion = VSVersions.VS2003;

			if (vsVersion == VSVersions.VS2003)
			{
				string root = GetVSRootDirectory(vsVersion);

				// A null or empty root, as when the registry key or the InstallDir value is
				// missing, skips everything without a message. The error box is shown only for a
				// non-empty path that does not exist.
				if (root != null && root.Length > 0)
					if (!Directory.Exists(root))
						MessageBox.Show("Could not find Visual Studio installation directory.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					else
					{
						string sourceRoot = ".";

						if (CommandLineArguments.Length > 2 && CommandLineArguments[2].Length > 0)
						{
							sourceRoot = CommandLineArguments[2];
							// With zero extra removals this only strips one trailing backslash:
							// "c:\Temp\" becomes "c:\Temp" while "c:\Temp" is kept, so the paths
							// joined later get no doubled separator.
							RemoveDirectoriesAtEndOfString(ref sourceRoot, 0);
						}

						// Each wizard is handled for three languages, and each call names the
						// language's own .vsdir file under the UI folder. A failure inside one
						// call is reported there, and the next call still runs.
						InstallWizard(VSLanguages.CSharp, "RADvolutionWinFormWizard", "Form (RADvolution)", "Form (RADvolution)", "Form.cs", sourceRoot, root, "UI", "ui.vsdir");
						InstallWizard(VSLanguages.VB, "RADvolutionWinFormWizard", "Form (RADvolution)", "Form (RADvolution)", "Form.vb", sourceRoot, root, "UI", "LocalUIProjectItems.vsdir");
						InstallWizard(VSLanguages.JSharp, "RADvolutionWinFormWizard", "Form (RADvolution)", "Form (RADvolution)", "Form.jsl", sourceRoot, root, "UI", "ui.vsdir");

						InstallWizard(VSLanguages.CSharp, "RADvolutionWinApplicationFormWizard", "Application Form (RADvolution)", "Application Form (RADvolution)", "MainForm.cs", sourceRoot, root, "UI", "ui.vsdir");
						InstallWizard(VSLanguages.VB, "RADvolutionWinApplicationFormWizard", "Application Form (RADvolution)", "Application Form (RADvolution)", "MainForm.vb", sourceRoot, root, "UI", "LocalUIProjectItems.vsdir");
						InstallWizard(VSLanguages.JSharp, "RADvolutionWinApplicationFormWizard", "Application Form (RADvolution)", "Application Form (RADvolution)", "MainForm.jsl", sourceRoot, root, "UI", "ui.vsdir");

						// After installing, the whole source tree is deleted, unless a copy failed. With
						// the default "." this is the working directory itself.
						if (action == Action.Install && !copyFailed)
							RemoveFolder(sourceRoot);

						// Uninstall also deletes any ".lic" files left in the source folder, if it is
						// still there. A failure on one file is reported and the loop goes on.
						if (action == Action.DeInstall && Directory.Exists(sourceRoot))
						{
							string[] fileNames = Directory.GetFiles(sourceRoot);

							foreach (string fileName in fileNames)
							{
								try
								{
									if (fileName.ToLower().EndsWith(".lic"))
										File.Delete(fileName);
								}
								catch (Exception Exception)
								{
									ShowException(Exception);
								}
							}
						}
					}
			}
		}

		/// <summary>
		/// Copies a directory tree, overwriting existing files and creating destination folders as
		/// needed. A file that fails is reported and skipped; a failure reading a directory, such
		/// as a missing source, stops that level. Both set copyFailed, so Main keeps the source
		/// tree.
		/// </summary>
		private static void RecurseCopyFiles(string SourceDirectory, string DestinationDirectory)
		{
			try
			{
				if (!Directory.Exists(DestinationDirectory))
					Directory.CreateDirectory(DestinationDirectory);

				string[] fileNames = Directory.GetFiles(SourceDirectory);

				foreach (string fileName in fileNames)
				{
					try
					{
						// The substring starts at the last directory separator and keeps it, so
						// "c:\src\a.txt" is copied to DestinationDirectory + "\a.txt".
						File.Copy(fileName, DestinationDirectory + fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar)), true);
					}
					catch (Exception Exception)
					{
						copyFailed = true;
						ShowException(Exception);
					}
				}

				string[] sourceDirectories = Directory.GetDirectories(SourceDirectory + @"\");

				foreach (string sourceDirectory in sourceDirectories)
				{
					// The child's own name keeps its leading backslash: for "c:\src\sub" the child
					// goes to DestinationDirectory + "\sub".
					string destDir = DestinationDirectory + sourceDirectory.Substring(sourceDirectory.LastIndexOf('\\'));

					RecurseCopyFiles(sourceDirectory, destDir);
				}
			}
			catch (Exception Exception)
			{
				copyFailed = true;
				ShowException(Exception);
			}
		}

		/// <summary>
		/// Deletes the folder and everything in it; a missing folder is a no-op, and failures are
		/// only reported, never recorded in copyFailed.
		/// </summary>
		private static void RemoveFolder(string ToBeRemovedFolder)
		{
			try
			{
				if (Directory.Exists(ToBeRemovedFolder))
					Directory.Delete(ToBeRemovedFolder, true);
			}
			catch (Exception Exception)
			{
				ShowException(Exception);
			}
		}

		private static VSVersions GetVSVersion(string[] Arguments)
		{
			VSVersions vsVersion = VSVersions.VS2003;

			if (Arguments.Length > 1 && Arguments[1].Length > 0)
				switch (Arguments[1])
				{
					case "2002":
						vsVersion = VSVersions.VS2002;
						break;
					case "2003":
						vsVersion = VSVersions.VS2003;
						break;
					default:
						vsVersion = VSVersions.VS2003;
						break;
				}

			return vsVersion;
		}

		/// <summary>
		/// Reads InstallDir from the key for the version and cuts it back to the install root.
		/// "C:\VS\Common7\IDE\" ends in a backslash, so three segments are dropped, giving "C:\VS".
		/// Returns null when the key is absent.
		/// </summary>
		private static string GetVSRootDirectory(VSVersions VSVersion)
		{
			string root = null;
			RegistryKey registryKey = null;
			switch (VSVersion)
			{
				case VSVersions.VS2002:
					registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\VisualStudio\7.0", true);
					break;
				case VSVersions.VS2003:
					registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\VisualStudio\7.1", true);
					break;
			}

			if (registryKey != null)
			{
				root = (string)registryKey.GetValue("InstallDir");
				registryKey.Close();
				RemoveDirectoriesAtEndOfString(ref root, 2);
			}
			return root;
		}

		/// <summary>
		/// Drops the given number of trailing path segments in place, plus one more when the string
		/// ends in a backslash, so the trailing separator goes first. A string with no backslash is
		/// left unchanged; null or empty is ignored.
		/// </summary>
		private static void RemoveDirectoriesAtEndOfString(ref string String, int NumberOfDirectoriesToRemove)
		{
			if (String != null && String.Length > 0)
			{
				if (String.EndsWith(@"\"))
					NumberOfDirectoriesToRemove++;

				for (int i = 0; i < NumberOfDirectoriesToRemove; i++)
				{
					int index = String.LastIndexOf(@"\");
					if (index > -1)
						String = String.Substring(0, index);
				}
			}
		}

		/// <summary>
		/// Returns a separator only after a non-empty segment. An empty part, such as the empty
		/// local items folder name for VC, then adds nothing to a joined path instead of a doubled
		/// backslash.
		/// </summary>
		private static string GetBackSlash(string StringInFrontOfBackslash)
		{
			string BackSlash = "";
			if (StringInFrontOfBackslash != null && StringInFrontOfBackslash.Length > 0)
				BackSlash = @"\";
			return BackSlash;
		}

		private static void ShowException(Exception Exception) => MessageBox.Show("An exception occured with message: " + Exception.Message, "Error");

		/// <summary>
		/// Installs or removes one wizard for one language, as the action field says. For CSharp
		/// with root "R" and wizard folder "X", the folder goes to R\VC#\VC#Wizards\X and the .vsz
		/// to R\VC#\CSharpProjectItems\X.vsz. Any unexpected exception is reported and ends only
		/// this call.
		/// </summary>
		private static void InstallWizard(VSLanguages vsLanguage, string WizardDirectoryName,
															string WizardName, string WizardDescription, string SuggestedBaseName,
															string SourceRootDirectory, string DestinationRootDirectory,
															string LocalProjectItemsSpecificVSDirDirectoryName, string LocalProjectItemsSpecificVSDirFileName)
		{
			try
			{
				string DestinationName = "";
				string WizardsName = "";
				string ProjectItemsName = "";
				string LocalProjectItemsDirName = "";
				string LocalProjectItemsVSFileName = "";

				// Each language maps to its folder names under the root. VC leaves the local items
				// folder empty, so its general .vsdir sits directly in its project items folder.
				switch (vsLanguage)
				{
					case VSLanguages.CSharp:
						DestinationName = "VC#";
						WizardsName = "VC#Wizards";
						ProjectItemsName = "CSharpProjectItems";
						LocalProjectItemsDirName = "LocalProjectItems";
						LocalProjectItemsVSFileName = "LocalProjectItems.vsdir";
						break;
					case VSLanguages.VB:
						DestinationName = "VB7";
						WizardsName = "VBWizards";
						ProjectItemsName = "VBProjectItems";
						LocalProjectItemsDirName = "Local Project Items";
						LocalProjectItemsVSFileName = "LocalProjectItems.vsdir";
						break;
					case VSLanguages.JSharp:
						DestinationName = "VJ#";
						WizardsName = "vjsharpwizards";
						ProjectItemsName = "VJSharpProjectItems";
						LocalProjectItemsDirName = "localprojectitems";
						LocalProjectItemsVSFileName = "localprojectitems.vsdir";
						break;
					case VSLanguages.VC:
						DestinationName = "VC7";
						WizardsName = "VCWizards";
						ProjectItemsName = "vcprojectitems";
						LocalProjectItemsDirName = "";
						LocalProjectItemsVSFileName = "VCProjectItems.vsdir";
						break;
				}

				// Copy Wizards
				string SourceDirectory = SourceRootDirectory + GetBackSlash(SourceRootDirectory) + @"Wizards\" + DestinationName + GetBackSlash(DestinationName) + WizardDirectoryName;
				string DestinationDirectory = DestinationRootDirectory + GetBackSlash(DestinationRootDirectory) + DestinationName + GetBackSlash(DestinationName) + WizardsName + GetBackSlash(WizardsName) + WizardDirectoryName;

				if (action == Action.Install)
					RecurseCopyFiles(SourceDirectory, DestinationDirectory);
				else
					RemoveFolder(DestinationDirectory);

				// Copy vsz file
				string SourceFileName = SourceRootDirectory + GetBackSlash(SourceRootDirectory) + @"ProjectItems\" + DestinationName + GetBackSlash(DestinationName) + WizardDirectoryName + ".vsz";
				string DestinationFileName = DestinationRootDirectory + GetBackSlash(DestinationRootDirectory) + DestinationName + GetBackSlash(DestinationName) + ProjectItemsName + GetBackSlash(ProjectItemsName) + WizardDirectoryName + ".vsz";

				if (action == Action.Install)
				{
					try
					{
						// Overwrites an existing .vsz of the same name; a failure sets copyFailed,
						// as a failed folder copy does.
						File.Copy(SourceFileName, DestinationFileName, true);
					}
					catch (Exception Exception)
					{
						copyFailed = true;
						ShowException(Exception);
					}
				}
				else
				{
					try
					{
						File.Delete(DestinationFileName);
					}
					catch (Exception Exception)
					{
						ShowException(Exception);
					}
				}


				//Modify general vsdir file
				VSDirRow VSDirEntry = new VSDirRow("\r\n..\\" + WizardDirectoryName + ".vsz", WizardName, WizardDescription, SuggestedBaseName);
				// The general entry points one level up, from the local items folder to the .vsz
				// in the project items folder. Its leading line break makes the appended row start
				// on a new line even when the file does not end with one.
				VSDirFile VSDirFile = new VSDirFile(DestinationRootDirectory + GetBackSlash(DestinationRootDirectory) + DestinationName + GetBackSlash(DestinationName) + ProjectItemsName + GetBackSlash(ProjectItemsName) + LocalProjectItemsDirName + GetBackSlash(LocalProjectItemsDirName) + LocalProjectItemsVSFileName);

				if (File.Exists(VSDirFile.fileName))
				{
					VSDirRow VSDirEntryLocalProjectItemsSpecific = null;
					// The language-specific file sits one folder deeper, in the UI subfolder, so
					// its row needs ..\..\ to reach the same .vsz. For VC the local items folder
					// is empty, so one level is enough.
					if (vsLanguage == VSLanguages.VC)
						VSDirEntryLocalProjectItemsSpecific = new VSDirRow("\r\n..\\" + WizardDirectoryName + ".vsz", WizardName, WizardDescription, SuggestedBaseName);
					else
						VSDirEntryLocalProjectItemsSpecific = new VSDirRow("\r\n..\\..\\" + WizardDirectoryName + ".vsz", WizardName, WizardDescription, SuggestedBaseName);

					VSDirFile VSDirLocalProjectItemsSpecificFile = new VSDirFile(DestinationRootDirectory + GetBackSlash(DestinationRootDirectory) + DestinationName + GetBackSlash(DestinationName) + ProjectItemsName + GetBackSlash(ProjectItemsName) + LocalProjectItemsDirName + GetBackSlash(LocalProjectItemsDirName) + LocalProjectItemsSpecificVSDirDirectoryName + GetBackSlash(LocalProjectItemsSpecificVSDirDirectoryName) + LocalProjectItemsSpecificVSDirFileName);

					// Both .vsdir files are edited only when both exist; if either is missing,
					// neither is changed. Adding checks presence first so a rerun does not
					// duplicate rows, and removal is skipped when no row matches.
					if (File.Exists(VSDirLocalProjectItemsSpecificFile.fileName))
						if (action == Action.Install)
						{
							if (!VSDirFile.IsAlreadyPresent(VSDirEntry))
								VSDirFile.Add(VSDirEntry);
							if (!VSDirLocalProjectItemsSpecificFile.IsAlreadyPresent(VSDirEntryLocalProjectItemsSpecific))
								VSDirLocalProjectItemsSpecificFile.Add(VSDirEntryLocalProjectItemsSpecific);
						}
						else
						{
							if (VSDirFile.IsAlreadyPresent(VSDirEntry))
								VSDirFile.Remove(VSDirEntry);
							if (VSDirLocalProjectItemsSpecificFile.IsAlreadyPresent(VSDirEntryLocalProjectItemsSpecific))
								VSDirLocalProjectItemsSpecificFile.Remove(VSDirEntryLocalProjectItemsSpecific);
						}
				}
			}
			catch (Exception Exception)
			{
				ShowException(Exception);
			}
		}
	}
}
