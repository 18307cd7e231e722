/*
 * Writes the HTML pages of a two-pane diff view. PrintMainFrame emits a frameset with frames named
 * left and right, and each DiffPrinter fills one pane. A pane is built by PrintHeader, then Print
 * for each line (its signature matches PrintLineDelegate), then PrintFooter, which flushes the
 * writer.
 */
using System;
using System.IO;

namespace SybeTor.SCCDiff
{
	public class DiffPrinter
	{
		public DiffPrinter(Stream stream, bool IsBaseFile)
		{
			writer = new StreamWriter(stream);
			// The page scrolls the opposite frame: a base-file page targets the right frame, and
			// any other page targets the left.
			frame = IsBaseFile ? "right" : "left";
		}

		public static void PrintMainFrame(Stream stream, string leftFrame, string rightFrame)
		{
			StreamWriter writer = new StreamWriter(stream);

			writer.WriteLine("<html><head><title>Visual Diff</title></head>");
			writer.WriteLine("<frameset cols=\"50%,50%\" frameborder=\"0\" border=\"no\" framespacing=\"0\">");
			writer.WriteLine("<frame name=\"left\" src=\"{0}\" scrolling=\"yes\" />", leftFrame);
			writer.WriteLine("<frame name=\"right\" src=\"{0}\" scrolling=\"yes\" />", rightFrame);
			writer.WriteLine("</frameset></html>");
			writer.Flush();
		}

		public void PrintHeader(string FileName)
		{
			writer.WriteLine("<html><head><title>{0}</title>", FileName);
			writer.Write("<style>");
			writer.Write(".deleted { background-color: silver; color: blue; } ");
			writer.Write(".changed { background-color: silver; color: red; } ");
			writer.Write(".inserted { background-color: silver; color: green; } ");
			writer.Write(".space { width: 3em; color: silver; background-color: silver; } ");
			writer.Write(".number { width: 3em; color: navy; background-color: silver; border-right: 1 gray } ");
			writer.WriteLine("</style>");

			writer.Write("<script>");
			writer.Write("function myScroll()\t{ ");
			writer.Write("if (document.layers) ");
			writer.Write("{ x = window.pageXOffset;\ty = window.pageYOffset;\t} ");
			writer.Write("else if (document.all) ");
			writer.Write("{ x = document.body.scrollLeft; y = document.body.scrollTop; } ");
			// The doubled brace escapes the closing brace of myScroll in the format string. The
			// function's body copies this page's scroll offsets to the named sibling frame.
			writer.WriteLine("if (parent.{0}) parent.{0}.scrollTo(x,y);\t}}", frame);
			writer.Write("if (document.layers) { ");
			writer.Write("document.captureEvents(Event.MOUSEMOVE); ");
			writer.WriteLine("document.onmousemove = myScroll; }</script>");
			writer.WriteLine("<body onscroll=myScroll()><form name='frm'>");
			
			writer.WriteLine("<b>{0}</b><hr><pre>", FileName);
		}

		public bool Print(int Index, string Line, int Height, DiffState State)
		{
			// A Height above 1 adds Height - 1 blank filler rows before the line, so a height of 3
			// writes two and keeps both panes' lines level.
			for (int i = Height; i > 1; i--)
				writer.WriteLine("<span class='space'>&nbsp;</span> ");

			// Ampersands are escaped first so that the & in the later &lt; is not escaped again.
			Line = Line.Replace("&", "&amp;").Replace("<", "&lt;");

			writer.Write("<span class='number'>{0}</span> ", Index);
			switch (State)
			{
				case DiffState.Added: 
					writer.WriteLine("<span class='inserted' title='Inserted'>{0}</span>", Line); 
					break;
				case DiffState.Changed: 
					writer.WriteLine("<span class='changed' title='Changed'>{0}</span>", Line); 
					break;
				case DiffState.Deleted: 
					writer.WriteLine("<span class='deleted' title='Deleted'>{0}</span>", Line); 
					break;
				default: 
					writer.WriteLine(Line); break;
			}

			// Returning true lets PrintLines go on to the next line.
			return true;
		}

		public void PrintFooter()
		{
			writer.WriteLine("</pre></form></body></html>");
			writer.Flush();
		}

		private StreamWriter	writer;
		private string			frame;
	}
}
