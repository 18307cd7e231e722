using System;
using System.IO;
using System.Diagnostics;

namespace SybeTor.SCCDiff 
{
	public delegate void ProgressDelegate(int Step, int Total);

	public class DiffUtils
	{
		private string[] tempFile;
		private ComparisionElement diff;

		public DiffUtils()
			: this(null)
		{
		}

		public DiffUtils(ProgressDelegate progress)
		{
			diff = new ComparisionElement();

			if (progress != null)
				diff.Progress += progress;

			// create temporary files
			tempFile = new string[3];
            // Three pages: frameset, base pane and compared pane.
            for (int i = 0; i < tempFile.Length; i++)
			{
				string tmpFile = System.IO.Path.GetTempFileName();
				// Only the unique name is kept; the .html extension lets the shell open the page
				// in the browser.
				File.Delete(tmpFile);
				tempFile[i] = tmpFile + ".html";
			}
		}

		public bool VisualDiffToHtml(string firstFile, string secondFile)
		{
			bool diffOk = diff.Compare(firstFile, secondFile);

			using (Stream stream = new FileStream(tempFile[0], FileMode.Create))
			{
				DiffPrinter.PrintMainFrame(stream, tempFile[1], tempFile[2]);
			}
			
			DiffPrinter printer;
			using (Stream stream = new FileStream(tempFile[1], FileMode.Create))
			{
				printer = new DiffPrinter(stream, true);
				printer.PrintHeader(diff.BaseFile.FullName);
				diff.BaseFile.PrintLines(new PrintLineDelegate(printer.Print));
				printer.PrintFooter();
			}

			using (Stream stream = new FileStream(tempFile[2], FileMode.Create))
			{
				printer = new DiffPrinter(stream, false);
				printer.PrintHeader(diff.ComparedFile.FullName);
				diff.ComparedFile.PrintLines(new PrintLineDelegate(printer.Print));
				printer.PrintFooter();
			}
			
			// The system's handler opens the page: the shell on Windows, xdg-open elsewhere.
			ProcessStartInfo info = Environment.OSVersion.Platform == PlatformID.Unix ?
				new ProcessStartInfo("xdg-open", "\"" + tempFile[0] + "\"") : new ProcessStartInfo(tempFile[0]);
			info.UseShellExecute = true;
			info.Verb = "open";

			ProcessDelegate readComplete = new ProcessDelegate(Execute);
			// The viewer runs on a pool thread so the caller returns while the browser is open;
			// pages are deleted when it exits. One that fails or ends within the wait is ended
			// here, so its error reaches the caller.
			IAsyncResult viewing = readComplete.BeginInvoke(info, tempFile, null, null);
				
			if (viewing.AsyncWaitHandle.WaitOne(500, false))
				readComplete.EndInvoke(viewing);

			return diffOk;
		}

		private void Execute(ProcessStartInfo info, string[] files)
		{
			// With a shell-opened file Process.Start may return null when an existing browser
			// process handles the page; the pages are then left to it. Pages that no viewer shows
			// are deleted before the error goes on.
			Process process;
			try
			{
				process = Process.Start(info);
			}
			catch
			{
				File.Delete(files[0]);
				File.Delete(files[1]);
				File.Delete(files[2]);
				throw;
			}
			if (process == null)
				return;
			process.WaitForExit();
			process.Close();
			File.Delete(files[0]);
			File.Delete(files[1]);
			File.Delete(files[2]);
		}
		private delegate void ProcessDelegate(ProcessStartInfo info, string[] files);
	}
}
