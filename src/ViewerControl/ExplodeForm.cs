/*
 * Shows a small tool window holding one slider that runs from 0 to 100, and passes each value
 * change to the supplied HoopsViewControl as an explode magnitude. The constructor stores the
 * control before it builds the slider, and only then attaches the change handler.
 */
using HPS;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Assemble.Desktop.ViewerControl
{
	public class ExplodeForm : System.Windows.Forms.Form
	{
		#region Fields
		/// <summary>
		/// Set once by the constructor and read on every slider change, so a null control makes the
		/// handler throw.
		/// </summary>
		HoopsViewControl _control = null;
		#endregion

		#region Constructors
		public ExplodeForm(HoopsViewControl control)
		{
			_control = control;
			InitializeComponent();
			// Hooked after InitializeComponent, since ExplodeBar is null until it runs.
			ExplodeBar.ValueChanged += new System.EventHandler(ExplodeBar_ValueChanged);
		}
		#endregion

		#region Event Handlers
		void ExplodeBar_ValueChanged(object sender, EventArgs e)
		{
			// Each slider step goes straight through; the TrackBar minimum defaults to 0 and the
			// maximum is 100, so values stay 0 to 100.
			_control.SetExplodeMagnitude(ExplodeBar.Value);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.ExplodeBar = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.ExplodeBar)).BeginInit();
			this.SuspendLayout();
			// 
			// ExplodeBar
			// 
			this.ExplodeBar.AutoSize = false;
			this.ExplodeBar.Location = new System.Drawing.Point(8, 21);
			this.ExplodeBar.Maximum = 100;
			this.ExplodeBar.Name = "ExplodeBar";
			this.ExplodeBar.Size = new System.Drawing.Size(254, 20);
			this.ExplodeBar.TabIndex = 0;
			this.ExplodeBar.TickStyle = System.Windows.Forms.TickStyle.None;
			// 
			// ExplodeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(278, 62);
			this.ControlBox = false;
			this.Controls.Add(this.ExplodeBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "ExplodeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Explode";
			((System.ComponentModel.ISupportInitialize)(this.ExplodeBar)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region Member Data
		private System.ComponentModel.IContainer components = null;
		private TrackBar ExplodeBar;
		#endregion
	}
}
