/*
 * Small dialog that asks for one method argument: SetDescription shows what the value is for and
 * clears the box, and GetValue reads the typed text. Its fixed labels show the script and plugin
 * call texts that ExternalCall accepts as input. The Ok button only hides the form, so one
 * instance can be shown again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DotNetHost
{
	public class MethodInputBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox inputBox;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label input_description;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MethodInputBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Starts hidden until the caller shows it.
			Hide();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public string GetValue(){ return inputBox.Text; }
		public void SetDescription(string description){
			this.input_description.Text = description;
			this.inputBox.Text = "";
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.inputBox = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.input_description = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// inputBox
			// 
			this.inputBox.Location = new System.Drawing.Point(8, 64);
			this.inputBox.Name = "inputBox";
			this.inputBox.Size = new System.Drawing.Size(424, 20);
			this.inputBox.TabIndex = 0;
			this.inputBox.Text = "";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(352, 168);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = "Ok";
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Please enter a value for:";
			// 
			// input_description
			// 
			this.input_description.Location = new System.Drawing.Point(40, 32);
			this.input_description.Name = "input_description";
			this.input_description.Size = new System.Drawing.Size(360, 23);
			this.input_description.TabIndex = 3;
			this.input_description.Text = "Unknown";
			this.input_description.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(16, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(416, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "The input can be the output from another script or plugin of the format:";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(40, 112);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(392, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "script:scriptfile.vbs:methodname(\"var1\",\"var2\")";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(40, 128);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(392, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "plugin:plugindll.dll:methodname(\"var1\",\"var2\")                (for native plugins)";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(40, 144);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(392, 16);
			this.label5.TabIndex = 7;
			this.label5.Text = "plugin:plugin.dll:classname:methodname(\"var1\",\"var2\")   (.Net plugins)";
			// 
			// MethodInputBox
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 200);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label5,
																		  this.label4,
																		  this.label3,
																		  this.label2,
																		  this.input_description,
																		  this.label1,
																		  this.button1,
																		  this.inputBox});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "MethodInputBox";
			this.Text = "Enter Value";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Hides instead of closing, so the form and its typed text stay usable after Ok.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e) {
			Hide();
		}
	}
}
