/*
 * License entry dialog: its button saves the typed mail address and license key into user
 * settings, where CheckLicense reads them, and closes the form.
 */
using System;
using System.Windows.Forms;

namespace ExcelAddInIkkatsu
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        // メールアドレスとライセンスキーを保存する
        private void button1_Click(object sender, EventArgs e)
        {
            Settings1.Default.mail = textBox1.Text;
            Settings1.Default.licensekey = textBox2.Text;
            Settings1.Default.Save();
            Close();
        }
    }
}
