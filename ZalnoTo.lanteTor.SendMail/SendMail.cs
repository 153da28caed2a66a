/*
 * Sends a plain-text mail through an SMTP host and reports the outcome as a string: empty on
 * success, otherwise a readable error message. The single-receiver and no-attachment overloads
 * pass their arguments to the full overload. That overload validates the arguments, optionally
 * gzips the attachment to a sibling file, builds and sends the message, and then deletes the
 * temporary compressed file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.IO.Compression;


namespace ZalnoTo.lanteTor {
    public class SendMail {
        // ***** interface methods:
        public static string Send(string smtpHost, string receiverAddress, string senderAddress, string subject, string mailBody) {
            // Rejecting the address here returns the single-address message instead of the list
            // message from the full overload.
            if (String.IsNullOrEmpty(receiverAddress)) { return "The parameter 'receiverAddress' must not be null or empty."; }
            return Send(smtpHost, new List<string>() { receiverAddress }, senderAddress, subject, mailBody);
        }
        public static string Send(string smtpHost, List<string> receiverAddresses, string senderAddress, string subject, string mailBody) {
            // An empty attachment path means no attachment is added, so the compression flag has
            // no effect.
            return Send(smtpHost, receiverAddresses, senderAddress, subject, mailBody, String.Empty, false);
        }
        public static string Send(string smtpHost, string receiverAddress, string senderAddress, string subject, string mailBody, string attachment, bool compressAttachment) {
            if (String.IsNullOrEmpty(receiverAddress)) { return "The parameter 'receiverAddress' must not be null or empty."; }
            return Send(smtpHost, new List<string>() { receiverAddress }, senderAddress, subject, mailBody, attachment, compressAttachment);
        }
        public static string Send(string smtpHost, List<string> receiverAddresses, string senderAddress, string subject, string mailBody, string attachment, bool compressAttachment) {
            if (String.IsNullOrEmpty(smtpHost)) { return "The parameter 'smtpHost' must not be null or empty."; }
            // Only the first element is checked here; later null or malformed entries surface in
            // the receiver loop below, where adding them fails.
            if ((receiverAddresses == null) || (receiverAddresses.Count == 0) || (String.IsNullOrEmpty(receiverAddresses[0]))) { return "The list parameter 'receiverAddresses' must contain at least one element that is not null or empty."; }
            if (String.IsNullOrEmpty(senderAddress)) { return "The parameter 'senderAddress' must not be null or empty."; }
            if (String.IsNullOrEmpty(subject)) { return "The parameter 'subject' must not be null or empty."; }

            var attachmentFileName = String.Empty;
            if (!String.IsNullOrEmpty(attachment)) {
                // A missing file is reported before any compression or mail work starts;
                // attachmentFileName then only serves as a flag that an attachment exists.
                if (!File.Exists(attachment)) { return String.Format("The file \"{0}\" specified by the parameter 'attachment' does not exist.", attachment); }
                attachmentFileName = attachment;
                if (compressAttachment) {
                    try {
                        // Get the stream of the source file.
                        var fileToCompress = new FileInfo(attachment);
                        using (var originalFileStream = fileToCompress.OpenRead()) {
                            // Create the compressed file.
                            using (var compressedFileStream = File.Create(fileToCompress.FullName + ".gz")) {
                                using (var compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress)) {
                                    originalFileStream.CopyTo(compressionStream);
                                }
                            }
                        }
                    } catch (Exception _exc) {
                        string _msg = "Compressing attachment failed: " + _exc.Message;
                        if (_exc.InnerException != null) { _msg = _msg + " -> " + _exc.InnerException.Message; }
                        return _msg;
                    }
                    // From here attachment names the compressed copy, which is what gets attached
                    // and later deleted; the original file stays untouched.
                    attachment = attachment + ".gz";
                }
            }

            // The finally block runs on every return below, and also when a non-SMTP exception
            // from sending escapes to the caller.
            try {
                using (MailMessage msg = new MailMessage()) {

                    foreach (var receiverAddress in receiverAddresses) {
                        try {
                            // Any exception while adding an address returns at once with that
                            // address named; the using block still disposes the message.
                            msg.To.Add(receiverAddress);
                        } catch (Exception exc) { return String.Format("Invalid receiver address \"{0}\": {1}", receiverAddress, exc.Message); }
                    }
                    try {
                        msg.From = new MailAddress(senderAddress);
                    } catch (Exception exc) { return String.Format("Invalid sender address \"{0}\": {1}", senderAddress, exc.Message); }

                    msg.Subject = subject;
                    msg.Body = mailBody;
                    // Disposing the MailMessage at the end of its using block releases the
                    // attachment file, which happens before the finally block deletes the .gz
                    // copy.
                    if (attachmentFileName != String.Empty) { msg.Attachments.Add(new Attachment(attachment)); }
                    using (SmtpClient smtpServer = new SmtpClient(smtpHost)) {
                        try {
                            // Only SmtpException is turned into a message, with the inner
                            // exception's text appended after " -> ".
                            smtpServer.Send(msg);
                        } catch (SmtpException exc) {
                            string _msg = exc.Message;
                            if (exc.InnerException != null) { _msg = _msg + " -> " + exc.InnerException.Message; }
                            return _msg;
                        }
                    }
                }
            } finally {
                // the compressed copy is deleted whether the mail went out or not
                if (!String.IsNullOrEmpty(attachment)) {
                    if (compressAttachment) {
                        File.Delete(attachment);
                    }
                }
            }

            // An empty string tells the caller the mail was handed to the SMTP host without error.
            return String.Empty;
        }
    }
}
