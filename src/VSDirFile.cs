/*
 * Edits a text .vsdir file: it appends a row, drops every line that names a given .vsz, or checks
 * whether such a line exists. InstallWizard calls IsAlreadyPresent before Add or Remove.
 */
using System.IO;

namespace InstallWizards
{
	public class VSDirFile
	{
		public class DefaultValues
		{
		}

		public string fileName = null;

		public VSDirFile(string FileName) => this.fileName = FileName;

		public void Add(VSDirRow vsDirRow)
		{
			if (fileName != null && fileName.Length > 0)
				using (StreamWriter streamWriter = File.AppendText(fileName))
				{
					streamWriter.WriteLine(vsDirRow.GetCompleteRow());
				}
		}

		/// <summary>
		/// Copies every line that does not contain the file name of the row's path, such as X.vsz
		/// for ..\X.vsz, into a sibling file with a fixed suffix. It then deletes the original and
		/// renames the copy into its place.
		/// </summary>
		public void Remove(VSDirRow vsDirRow)
		{
			if (fileName != null && fileName.Length > 0 && File.Exists(fileName))
			{
				FileInfo fileInfo = new FileInfo(vsDirRow.RelativePathName);

				using (StreamWriter streamWriter = new StreamWriter(this.fileName + "NewByRADvolution"))
				{
					using (StreamReader streamReader = new StreamReader(this.fileName))
					{
						string TextRead;
						while ((TextRead = streamReader.ReadLine()) != null)
							if (TextRead.IndexOf(fileInfo.Name) <= -1)
								streamWriter.WriteLine(TextRead);
						streamReader.Close();
					}

					streamWriter.Close();
				}

				File.Delete(this.fileName);

				if (!File.Exists(this.fileName) && File.Exists(this.fileName + "NewByRADvolution"))
					File.Move(this.fileName + "NewByRADvolution", this.fileName);
			}
		}

		/// <summary>
		/// Stops at the first line that contains that file name anywhere in it; returns false when
		/// the file is missing.
		/// </summary>
		public bool IsAlreadyPresent(VSDirRow vsDirRow)
		{
			bool AlreadyPresent = false;

			if (fileName != null && fileName.Length > 0 && File.Exists(fileName))
			{
				FileInfo fileInfo = new FileInfo(vsDirRow.RelativePathName);

				using (StreamReader streamReader = new StreamReader(this.fileName))
				{
					string TextRead;
					while (!AlreadyPresent && (TextRead = streamReader.ReadLine()) != null)
						if (TextRead.IndexOf(fileInfo.Name) > -1)
							AlreadyPresent = true;
					streamReader.Close();
				}
			}

			return AlreadyPresent;
		}


	}
}
