using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SybeTor.Tests
{
  /// <summary>
  /// Answers the dialogs that a call opens, as a user would: each step waits for the form of its
  /// name and acts on it until it returns true.
  /// </summary>
  public class Dialogs : IDisposable
  {
    readonly Queue<KeyValuePair<string, Func<Form, bool>>> steps = new Queue<KeyValuePair<string, Func<Form, bool>>>();
    readonly Timer timer = new Timer { Interval = 100 };
    public Exception Error;

    public Dialogs()
    {
      timer.Tick += delegate
      {
        if (steps.Count == 0) return;
        var step = steps.Peek();
        Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Name == step.Key && f.Visible);
        try
        {
          if (form != null && step.Value(form)) steps.Dequeue();
        }
        catch (Exception e)
        {
          Error = e;
          steps.Clear();
          form.DialogResult = DialogResult.Cancel;
          if (!form.Modal) form.Close();
        }
      };
      timer.Start();
    }

    public Dialogs On(string form, Func<Form, bool> step)
    {
      steps.Enqueue(new KeyValuePair<string, Func<Form, bool>>(form, step));
      return this;
    }

    public Dialogs On(string form, Action<Form> step)
    {
      return On(form, f => { step(f); return true; });
    }

    public static T Get<T>(Form form, string name) where T : Control
    {
      return (T)form.Controls.Find(name, true).Single();
    }

    public static void Set(Form form, string name, string text)
    {
      Get<Control>(form, name).Text = text;
    }

    /// <summary>
    /// Whether a dialog of the library runs a command: its status bar's icon panel shows progress.
    /// Closing it then would abort the command, which the dialog reports as an error.
    /// </summary>
    public static bool Busy(Form form)
    {
      return Get<StatusBar>(form, "statusBar1").Panels[1].Style == StatusBarPanelStyle.Text;
    }

    /// <summary>Clicks after the step returns, so that a dialog the click opens is answered too.</summary>
    public static void Click(Form form, string name)
    {
      Button button = Get<Button>(form, name);
      if (!button.Enabled) throw new InvalidOperationException(name + " is disabled");
      form.BeginInvoke(new MethodInvoker(button.PerformClick));
    }

    public void Dispose()
    {
      timer.Stop();
      if (Error != null) throw new Exception("a dialog step failed", Error);
      if (steps.Count > 0) throw new Exception("dialog steps left: " + string.Join(", ", steps.Select(s => s.Key)));
    }
  }
}
