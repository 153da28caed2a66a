/*
 * Mail dialog of the logging tab: sends a log file through SendMail.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZalnoTo.lanteTor.SiLAServiceRunner
{
    public class FormSendMail : Form
    {
        /// <summary>
        /// The defaults are host localhost, a fixed subject and compression switched on. The
        /// attachment path is filled in by the constructor.
        /// </summary>
        private readonly TextBox _txtSmtpHost = new TextBox { Text = @"localhost" };
        private readonly TextBox _txtReceiver = new TextBox();
        private readonly TextBox _txtSender = new TextBox();
        private readonly TextBox _txtSubject = new TextBox { Text = @"SiLA device log" };
        private readonly TextBox _txtBody = new TextBox { Multiline = true };
        private readonly TextBox _txtAttachment = new TextBox();
        private readonly CheckBox _chkCompress = new CheckBox { Text = @"Compress attachment", Checked = true };
        private readonly Label _lblAnswer = new Label();

        public FormSendMail()
        {
            Text = @"Send log file";
            ClientSize = new Size(480, 330);
            // Starts with the current log file: FormMain.LogFileName inside the folder from
            // FormMain.GetLogFilePath().
            _txtAttachment.Text = Path.Combine(FormMain.GetLogFilePath(), FormMain.LogFileName);

            // Rows are placed every 30 pixels by index. Row 4, the log file, sits at y = 10 + 4 *
            // 30 = 130, which is the Browse button's y.
            AddRow(0, "SMTP host", _txtSmtpHost);
            AddRow(1, "Receiver", _txtReceiver);
            AddRow(2, "Sender", _txtSender);
            AddRow(3, "Subject", _txtSubject);
            AddRow(4, "Log file", _txtAttachment);
            AddRow(5, "Text", _txtBody);
            // Narrowed from 360 to 270 pixels so the box ends at x 380, leaving room for Browse at
            // x 385.
            _txtAttachment.Width -= 90;
            // Row 5 starts at y 160, so the body reaches y 230, above the checkbox and Send button
            // at y 250.
            _txtBody.Height = 70;

            var btnBrowse = new Button { Text = @"Browse...", Bounds = new Rectangle(385, 130, 85, 23) };
            btnBrowse.Click += OnBrowse;
            _chkCompress.Bounds = new Rectangle(110, 250, 200, 23);
            var btnSend = new Button { Text = @"Send", Bounds = new Rectangle(390, 250, 80, 28) };
            btnSend.Click += OnSend;
            _lblAnswer.Bounds = new Rectangle(10, 285, 460, 40);
            Controls.AddRange(new Control[] { btnBrowse, _chkCompress, btnSend, _lblAnswer });
        }

        private void AddRow(int row, string caption, TextBox textBox)
        {
            // The label sits two pixels below its text box's top so the caption lines up with the
            // text.
            Controls.Add(new Label { Text = caption, Bounds = new Rectangle(10, 12 + row * 30, 95, 23) });
            textBox.Bounds = new Rectangle(110, 10 + row * 30, 360, 23);
            Controls.Add(textBox);
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            // The current path is kept when SelectLogFile returns null or an empty string.
            string logFile = FormMain.SelectLogFile();
            if (!string.IsNullOrEmpty(logFile))
                _txtAttachment.Text = logFile;
        }

        private void OnSend(object sender, EventArgs e)
        {
            // SendMail answers an empty string when the mail was sent, else the reason why not
            string answer = SendMail.Send(_txtSmtpHost.Text, _txtReceiver.Text, _txtSender.Text, _txtSubject.Text,
                _txtBody.Text, _txtAttachment.Text, _chkCompress.Checked);
            // Shows a confirmation when the answer is empty; otherwise shows the answer itself.
            _lblAnswer.Text = string.IsNullOrEmpty(answer) ? @"The mail has been sent." : answer;
        }
    }
}
