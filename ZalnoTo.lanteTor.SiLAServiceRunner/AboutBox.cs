/*
 * Shows the SiLA interface version and the versions of the base and of each service type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalnoTo.lanteTor.SiLAServiceRunner
{
    public class AboutBox : Form
    {
        private readonly TextBox _txtVersions = new TextBox();

        public string SiLAInterfaceVersion { get; set; }

        /// <summary>
        /// Name and version of the base and of each service type, one a line.
        /// </summary>
        public List<KeyValuePair<string, Version>> ServicesVersions { get; set; }

        public AboutBox()
        {
            Text = @"About SiLA Service Runner";
            ClientSize = new Size(400, 240);
            FormBorderStyle = FormBorderStyle.FixedDialog;

            _txtVersions.Multiline = true;
            _txtVersions.ReadOnly = true;
            _txtVersions.Bounds = new Rectangle(10, 10, 380, 180);

            var btnOk = new Button { Text = @"OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(310, 200, 80, 28) };
            AcceptButton = btnOk;
            Controls.Add(_txtVersions);
            Controls.Add(btnOk);
        }

        protected override void OnLoad(EventArgs e)
        {
            var lines = new List<string> { "SiLA interface version: " + SiLAInterfaceVersion };
            if (ServicesVersions != null)
                lines.AddRange(ServicesVersions.Select(version => version.Key + ": " + version.Value));
            _txtVersions.Lines = lines.ToArray();
            base.OnLoad(e);
        }
    }
}
