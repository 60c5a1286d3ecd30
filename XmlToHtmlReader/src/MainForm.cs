/*
 * Shows an HTML string maximized in a browser control that fills the window. The constructor only
 * stores the markup, and the Load handler hands it to the browser, so nothing is rendered until
 * the form is first shown.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace XmlToHtmlReader
{
    /// <summary>
    ///     A form that reads the specified html.
    /// </summary>
    public class MainForm : Form
    {
        private IContainer components;

        private System.Windows.Forms.WebBrowser MainBrowser;

        /// <summary>
        ///     Gets the Html to be displayed.
        /// </summary>
        public string Html { get; protected set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MainForm"/> class.
        /// </summary>
        /// <param name="html">The raw html as a string.</param>
        public MainForm(string html)
        {
            this.Html = html;
            this.InitializeComponent();
        }

        /// <summary>
        ///     Occurs when <see cref="MainForm"/> is being loaded.
        ///     This logically occurs once the window is activated.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Maximized;
            // Runs once per load, so a later change to Html does not change what the browser
            // shows.
            this.MainBrowser.DocumentText = this.Html;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the one child control, a browser docked to fill the client area, and hooks the
        /// Load handler; layout is suspended while properties are set and applied once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.MainBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();

            this.MainBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainBrowser.Location = new System.Drawing.Point(0, 0);
            this.MainBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.MainBrowser.Name = "MainBrowser";
            this.MainBrowser.Size = new System.Drawing.Size(728, 456);
            this.MainBrowser.TabIndex = 0;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(728, 456);
            this.Controls.Add(this.MainBrowser);
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.Text = "XmlToHtml Reader";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
        }
    }
}
