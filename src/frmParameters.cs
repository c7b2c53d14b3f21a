/*
 * Shows a dialog with one labelled box per entry of a parameter table, sorted by key. On OK it
 * writes the parsed values into a copy that replaces the table. Callers read applyChanges and
 * parameters after it closes. Cancel, or a box that fails to parse, leaves the table as it was.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace GeneFinder2
{
	public class frmParameters : System.Windows.Forms.Form
	{
		//Set when OK applied the values in the boxes...
		public bool applyChanges=false;

		//Parameters shown, replaced by the changed copy on OK...
		public Hashtable parameters;

		//Constructor
		public frmParameters(Hashtable parameters)
		{
			this.parameters=parameters;
			InitializeComponent();
		}

		#region "Forms Stuff"

		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private ArrayList textBoxes = new ArrayList();

		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// One label and text box per parameter, in name order
			//
			ArrayList keys = new ArrayList(this.parameters.Keys);
			keys.Sort();
			for (int i=0; i<keys.Count; i++)
			{
				Label label = new Label();
				label.Location = new System.Drawing.Point(8, 16+i*32);
				label.Size = new System.Drawing.Size(176, 23);
				label.Text = keys[i].ToString();
				TextBox textBox = new TextBox();
				textBox.Location = new System.Drawing.Point(192, 16+i*32);
				textBox.Name = keys[i].ToString();
				textBox.Size = new System.Drawing.Size(136, 20);
				textBox.TabIndex = i;
				textBox.Text = this.parameters[keys[i]].ToString();
				this.textBoxes.Add(textBox);
				this.Controls.Add(label);
				this.Controls.Add(textBox);
			}
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(152, 24+keys.Count*32);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = keys.Count;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(248, 24+keys.Count*32);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = keys.Count+1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmParameters
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(344, 64+keys.Count*32);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmParameters";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Set Parameters";
			this.ResumeLayout(false);
		}
		#endregion

		//Parse every box into a copy, keeping each entry's type...
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Hashtable changed = (Hashtable)this.parameters.Clone();
			foreach (TextBox textBox in this.textBoxes)
			{
				try
				{
					// The old value decides the type: a double entry parses as double and anything
					// else as int, so "0.5" typed into an int box is rejected.
					if (this.parameters[textBox.Name] is double)
					{
						changed[textBox.Name]=double.Parse(textBox.Text);
					}
					else
					{
						changed[textBox.Name]=int.Parse(textBox.Text);
					}
				}
				catch (Exception)
				{
					MessageBox.Show(this, "Not a valid number for "+textBox.Name+": \""+textBox.Text+"\"", "Set Parameters");
					textBox.Focus();
					return;
				}
			}
			// Swapping the reference instead of editing in place leaves anyone still holding the
			// old table unaffected.
			this.parameters=changed;
			this.applyChanges=true;
			this.Close();
		}

		//Close without applying...
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.applyChanges=false;
			this.Close();
		}
	}
}
