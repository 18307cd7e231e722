/*
 * Asks for an optional start and end of a history period and returns them as file times. Each
 * bound has a check box and a date picker; both pickers start disabled. One shared CheckedChanged
 * handler turns on each picker only while its box is checked. StartDate and EndDate read a picker
 * only when its box is checked and return -1 otherwise, which leaves that end of the period open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SybeTor.SCCGUI
{
  /// <summary>
  /// Asks for the period of a history; a bound left unchecked leaves that end open.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class HistoryPeriodDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.CheckBox cbFrom;
    private System.Windows.Forms.DateTimePicker dtpFrom;
    private System.Windows.Forms.CheckBox cbTo;
    private System.Windows.Forms.DateTimePicker dtpTo;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public HistoryPeriodDialog()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // This must run after InitializeComponent, which creates the picker. The start defaults to
      // midnight today, while the end picker keeps its own initial value.
      dtpFrom.Value = DateTime.Today;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.cbFrom = new System.Windows.Forms.CheckBox();
      this.dtpFrom = new System.Windows.Forms.DateTimePicker();
      this.cbTo = new System.Windows.Forms.CheckBox();
      this.dtpTo = new System.Windows.Forms.DateTimePicker();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // cbFrom
      // 
      this.cbFrom.Location = new System.Drawing.Point(8, 12);
      this.cbFrom.Name = "cbFrom";
      this.cbFrom.Size = new System.Drawing.Size(70, 20);
      this.cbFrom.TabIndex = 0;
      this.cbFrom.Text = "&From:";
      this.cbFrom.CheckedChanged += new System.EventHandler(this.period_CheckedChanged);
      // 
      // dtpFrom
      // 
      this.dtpFrom.Location = new System.Drawing.Point(80, 10);
      this.dtpFrom.Name = "dtpFrom";
      this.dtpFrom.Size = new System.Drawing.Size(170, 20);
      this.dtpFrom.TabIndex = 1;
      this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.dtpFrom.CustomFormat = "yyyy-MM-dd HH:mm:ss";
      this.dtpFrom.Enabled = false;
      // 
      // cbTo
      // 
      this.cbTo.Location = new System.Drawing.Point(8, 40);
      this.cbTo.Name = "cbTo";
      this.cbTo.Size = new System.Drawing.Size(70, 20);
      this.cbTo.TabIndex = 2;
      this.cbTo.Text = "&To:";
      this.cbTo.CheckedChanged += new System.EventHandler(this.period_CheckedChanged);
      // 
      // dtpTo
      // 
      this.dtpTo.Location = new System.Drawing.Point(80, 38);
      this.dtpTo.Name = "dtpTo";
      this.dtpTo.Size = new System.Drawing.Size(170, 20);
      this.dtpTo.TabIndex = 3;
      this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.dtpTo.CustomFormat = "yyyy-MM-dd HH:mm:ss";
      this.dtpTo.Enabled = false;
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(94, 72);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 4;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(179, 72);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 5;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // HistoryPeriodDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(260, 104);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.cbFrom,
        this.dtpFrom,
        this.cbTo,
        this.dtpTo,
        this.buttonOK,
        this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "HistoryPeriodDialog";
      this.Text = "History period";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Both check boxes share this handler, so it resyncs both pickers whichever box fired.
    /// </summary>
    private void period_CheckedChanged(object sender, System.EventArgs e)
    {
      dtpFrom.Enabled = cbFrom.Checked;
      dtpTo.Enabled = cbTo.Checked;
    }

    /// <summary>
    /// Start of the period as a file time, or -1 for no start.
    /// </summary>
    public long StartDate
    {
      get
      {
        // ToFileTime converts the local picker value to UTC ticks, so a checked date gives a
        // positive number that -1 cannot be mistaken for.
        return cbFrom.Checked ? dtpFrom.Value.ToFileTime() : -1;
      }
    }

    /// <summary>
    /// End of the period as a file time, or -1 for no end.
    /// </summary>
    public long EndDate
    {
      get
      {
        return cbTo.Checked ? dtpTo.Value.ToFileTime() : -1;
      }
    }
  }
}
