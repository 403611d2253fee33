/*
 * Holds one .vsdir entry and renders it as a single pipe-separated line for VSDirFile to append.
 */
namespace InstallWizards
{
	public class VSDirRow
	{
		public class DefaultValues
		{
			public const string ClassIDPackage = "{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
			public const int SortPriority = 1;
			public const int IconResourceID = 4535;
			public const string Flags = " ";

		}

		private const string VSDIRENTRY_SEPARATOR = "|";

		/// <summary>
		/// InstallWizard passes this with a leading line break; VSDirFile matches existing lines
		/// only on its final segment.
		/// </summary>
		public string RelativePathName = "";
		public string ClassIDPackage = VSDirRow.DefaultValues.ClassIDPackage;
		public string LocalizedName = "";
		public int SortPriority = VSDirRow.DefaultValues.SortPriority;
		public string Description = "";
		/// <summary>
		/// Defaults to the same package id as ClassIDPackage, not to a DLL path.
		/// </summary>
		public string IconDLLPathOrClassIDPackage = VSDirRow.DefaultValues.ClassIDPackage;
		public int IconResourceID = VSDirRow.DefaultValues.IconResourceID;
		public string Flags = VSDirRow.DefaultValues.Flags;
		public string SuggestedBaseName = "";

		public VSDirRow(string RelativePathName, string LocalizedName, string Description, string SuggestedBaseName)
		{
			this.RelativePathName = RelativePathName;
			this.LocalizedName = LocalizedName;
			this.Description = Description;
			this.SuggestedBaseName = SuggestedBaseName;
		}

		/// <summary>
		/// Fields are written in a fixed order: path, package id, name, sort priority, description,
		/// icon source, icon resource id, flags and suggested base name. For example,
		/// "..\X.vsz|&lt;id&gt;|Form|1|Form|&lt;id&gt;|&lt;icon&gt;| |Form.cs". Field text is
		/// written as it is.
		/// </summary>
		public string GetCompleteRow()
		{
			string CompleteRow = this.RelativePathName + VSDIRENTRY_SEPARATOR;
			CompleteRow += this.ClassIDPackage + VSDIRENTRY_SEPARATOR;
			CompleteRow += this.LocalizedName + VSDIRENTRY_SEPARATOR;
			CompleteRow += this.SortPriority.ToString() + VSDIRENTRY_SEPARATOR;
			CompleteRow += this.Description + VSDIRENTRY_SEPARATOR;
			CompleteRow += this.IconDLLPathOrClassIDPackage + VSDIRENTRY_SEPARATOR;
			CompleteRow += this.IconResourceID.ToString() + VSDIRENTRY_SEPARATOR;
			CompleteRow += this.Flags + VSDIRENTRY_SEPARATOR;
			CompleteRow += this.SuggestedBaseName;

			return CompleteRow;
		}
	}
}
