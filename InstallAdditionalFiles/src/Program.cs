    /*
     * Copies the files of the "html" folder under the directory given as the first argument into
     * the directory given as the second, overwriting existing files. Each immediate subfolder gets
     * a same-named folder there holding its top-level files. Any exception is reported in a
     * message box.
     */
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using System.Resources;

    namespace InstallAdditionalFiles
    {
	/// <summary>
	/// This is the Post-Installation Action
	/// </summary>
	class Program
	{
	    static void Main(string[] args)
	    {
		try
		{
		    // A missing argument throws IndexOutOfRangeException, which the catch below reports.
		    String ProgramDirectory = args[0];
		    String dbHtmlPath = args[1];

		    // Copy the files
		    String sourcepath = System.IO.Path.Combine(ProgramDirectory, "html");

		    foreach (String fileName in System.IO.Directory.GetFiles(sourcepath))
		    {
			FileInfo file = new FileInfo(fileName);
			File.Copy(fileName, Path.Combine(dbHtmlPath, file.Name), true);
		    }

		    // copy sub directories
		    foreach (String subPath in Directory.GetDirectories(sourcepath))
		    {
			copyFiles(subPath, dbHtmlPath);
		    }

		}

		catch (System.Exception e)
		{
		    MessageBox.Show("Error: " + e.Message + e.StackTrace);
		}
	    }

	    /// <summary>
	    /// Copies only files directly inside path; its own subfolders are not visited.
	    /// </summary>
	    private static void copyFiles(String path, String htmlPath)
	    {
		DirectoryInfo dir = new DirectoryInfo(path);
		String subPath = Path.Combine(htmlPath, dir.Name);
		// Needed because File.Copy does not create a missing destination folder.
		if (!Directory.Exists(subPath)) { Directory.CreateDirectory(subPath); }

		foreach (String fileName in Directory.GetFiles(path))
		{
		    FileInfo file = new FileInfo(fileName);
		    File.Copy(fileName, Path.Combine(subPath, file.Name), true);
		}
	    }
	}
    }
