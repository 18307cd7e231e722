/*
 * Tests the diff library in two ways: the HTML side-by-side view, and ComparisionElement's
 * per-line states and progress reports. To catch the pages that the view opens in a browser, a
 * script named xdg-open is put first on the PATH, and the pages it receives are copied into a
 * folder that the test then reads. CatchOpenedPages and WaitForPages are also used by
 * ExplorerTests to catch a file that the explorer views.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using SybeTor.SCCDiff;
using Xunit;

namespace SybeTor.Tests
{
  public class DiffTests
  {
    /// <summary>
    /// Puts an xdg-open on the PATH that copies the page it is given, and the pages its frames
    /// name, into a folder; returns that folder.
    /// </summary>
    public static string CatchOpenedPages()
    {
      // bin holds the script and opened collects the copied pages.
      string bin = Bridge.Folder("bin"), opened = Bridge.Folder("opened");
      string script = Path.Combine(bin, "xdg-open");
      // The script copies its argument, then greps every src="..." attribute out of it and copies
      // each named file as well, so a frameset arrives with both of its frame pages.
      File.WriteAllText(script, "#!/bin/sh\ncp \"$1\" " + opened + "/\nfor f in $(grep -o 'src=\"[^\"]*\"' \"$1\" | cut -d'\"' -f2); do cp \"$f\" " + opened + "/; done\n");
      System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
      // The bin folder goes first on the PATH so this script is found ahead of any other xdg-open,
      // for every process started later in this run.
      Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
      return opened;
    }

    public static string[] WaitForPages(string opened, int count)
    {
      // The pages are written by a separate process, so this polls 100 times at 100 ms, about ten
      // seconds, and then returns whatever has arrived, even if there are fewer pages than count.
      for (int i = 0; i < 100 && Directory.GetFiles(opened).Length < count; i++) Thread.Sleep(100);
      return Directory.GetFiles(opened).Select(File.ReadAllText).ToArray();
    }

    [Fact]
    public void VisualDiffWritesBothPanesMarkedAndOpensTheFrameset()
    {
      string opened = CatchOpenedPages(), folder = Bridge.Folder("diff");
      string first = Bridge.Write(folder, "first.txt", "a\nb\nc\nd\ne\n");
      string second = Bridge.Write(folder, "second.txt", "a\nB\nc\ne\nf\n");

      Assert.False(new DiffUtils().VisualDiffToHtml(first, second));

      string[] pages = WaitForPages(opened, 3);
      string frameset = pages.Single(p => p.Contains("<frameset"));
      string left = pages.Single(p => p.Contains("<b>" + first + "</b>"));
      string right = pages.Single(p => p.Contains("<b>" + second + "</b>"));
      // Splitting gives one more piece than there are separators, so two frames yield three
      // pieces.
      Assert.Equal(2, frameset.Split(new[] { "<frame " }, StringSplitOptions.None).Length - 1);
      // Traced on the inputs: a, c and e are common; b/B is a changed pair, d exists only in the
      // first file and f only in the second.
      Assert.Contains("<span class='changed' title='Changed'>b</span>", left);
      Assert.Contains("<span class='deleted' title='Deleted'>d</span>", left);
      Assert.Contains("<span class='changed' title='Changed'>B</span>", right);
      Assert.Contains("<span class='inserted' title='Inserted'>f</span>", right);
      Assert.Contains("<span class='number'>1</span> a", right);
    }
  
    [Fact]
    public void FilesWithNoLineInCommonAreChangedThroughout()
    {
      string folder = Bridge.Folder("compare");
      ComparisionElement compare = new ComparisionElement();

      Assert.False(compare.Compare(Bridge.Write(folder, "1.txt", "one\ntwo\n"), Bridge.Write(folder, "2.txt", "three\n")));
      // Indexes start at 1: both base lines and the single compared line are Changed.
      Assert.Equal(new[] { DiffState.Changed, DiffState.Changed }, new[] { compare.BaseFile[1].State, compare.BaseFile[2].State });
      Assert.Equal(DiffState.Changed, compare.ComparedFile[1].State);
      // The two files differ only in spaces, and Compare reports them equal.
      Assert.True(compare.Compare(Bridge.Write(folder, "3.txt", "same\n"), Bridge.Write(folder, "4.txt", "s a m e\n")));
    }

    [Fact]
    public void ExtraTrailingLinesDifferAndProgressStaysWithinItsTotal()
    {
      string folder = Bridge.Folder("compare");
      ComparisionElement compare = new ComparisionElement();
      int over = 0;
      // Counts every progress report whose step is past its total.
      compare.Progress += (step, total) => { if (step > total) over++; };

      Assert.False(compare.Compare(Bridge.Write(folder, "1.txt", "a\nb\n"), Bridge.Write(folder, "2.txt", "a\nb\nc\n")));
      Assert.Equal(DiffState.Added, compare.ComparedFile[3].State);
      // Six lines against one keeps the two lengths far apart while the progress reports are
      // counted.
      Assert.False(compare.Compare(Bridge.Write(folder, "3.txt", "1\n2\n3\n4\n5\n6\n"), Bridge.Write(folder, "4.txt", "x\n")));
      Assert.Equal(0, over);
    }
}
}
