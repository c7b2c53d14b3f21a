using System;
using System.Windows.Forms;

namespace GeneFinder2
{
	//TextBox whose Text may be read and written from a worker thread...
	public class InvokeTextBox : System.Windows.Forms.TextBox
	{
		private delegate string getTextDelegate();
		private delegate void setTextDelegate(string text);

		//Hand over to the window's thread when called from another thread...
		public override string Text
		{
			get
			{
				if (this.InvokeRequired)
				{
					return (string)this.Invoke(new getTextDelegate(this.getText));
				}
				return base.Text;
			}
			set
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new setTextDelegate(this.setText), new object[] {value});
				}
				else
				{
					base.Text=value;
				}
			}
		}

		private string getText()
		{
			return base.Text;
		}

		private void setText(string text)
		{
			base.Text=text;
		}
	}
}
