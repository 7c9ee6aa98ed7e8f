/*
 * Shows a login dialog that builds a site list from a sites XML file and an optional site
 * argument, checks that the user filled in account, password, server and site, and verifies them
 * against a remote service object before closing with OK. The constructor restores the last
 * account name from a per-user file and builds the site list. Selecting a site saves that choice
 * to another file and copies the site's server into the read-only server box and into the Server
 * and WebSite properties. The login click sets the default server and site on the service and asks
 * for a version string to confirm that the service answers. It then logs in, and on success copies
 * the entries into the public properties, sets UserAuthenticated and saves the account name.
 * UserCanLogin runs a similar version and login check from the stored properties and reports
 * exceptions instead of throwing them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Belnevan.Client.Common;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Belnevan.Client.MIL.ServiceExecutionLayer
{
    /// <summary>
    /// Callers read AccountName, Password, Server and WebSite after the dialog returns OK.
    /// AccountName and Password are set only by a successful login, but Server and WebSite also
    /// change whenever a site is selected.
    /// </summary>
    public class ServerLogin : Form
    {
        /// <summary>
        /// Item for the site list. ToString returns Text, so the combo box shows the site name and
        /// FindStringExact matches against it.
        /// </summary>
        internal class ComboBoxItem
        {
            public string Text { get; set; }
            public object Value { get; set; }

            /// <summary>
            /// Value is typed as object, but this constructor only accepts a string, so
            /// Value.ToString() in the selection handler gives back the server name.
            /// </summary>
            public ComboBoxItem(string theText, string theValue)
                : base()
            {
                Text = theText;
                Value = theValue;
            }

            public override string ToString()
            {
                return Text;
            }
        }

        public string AccountName { get; set; }
        public string Password { get; set; }
        public string Server { get; set; }
        public string WebSite { get; set; }
        /// <summary>
        /// Set to true only by the login click after the server accepts the credentials; nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool UserAuthenticated;
        public bool UserCanAuthenticate { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Created once in the constructor and shared by UserCanLogin and the login click, and each
        /// of them sets a default server or site on it before calling Version and Login.
        /// </summary>
        MERCURYLib.MercuryComm RemoteServices;
        /// <summary>
        /// The sites file is read from the run directory, while the user file and the selected-site
        /// file live under the configuration directory.
        /// </summary>
        private string SITES_FILENAME = "sites.xml";
        private string USER_FILENAME = "user.dat";
        private string USER_SELECTED_FILENAME = "userselected.dat";

        public ServerLogin(string RVMSite)
        {
            InitializeComponent();
            CenterToParent();
            KeyPreview = true;  //Allow form to intercept the key command before sending onto textbox
            UserCanAuthenticate = true;
            Version = "";

            RemoteServices = new MERCURYLib.MercuryComm();
            Utilities Util = new Utilities();
            // The folder is created before any file is read, so the later writes in the login and
            // selection handlers have a folder to write into. CreateDirectory does nothing if the
            // folder already exists.
            string USER_DIR = Utilities.ConfigurationDir +
                              "\\ConfigurationData";
            Directory.CreateDirectory(USER_DIR);
            string UserFile = USER_DIR + "\\" + USER_FILENAME;
            
            // Only the first line is read, which is the account name the login click saved after
            // the last successful login; the password box stays empty.
            if (File.Exists(UserFile))
            {
                // Read in any account we logged on [that succeeded] 
                TextReader tr = new StreamReader(UserFile);
                if (tr != null)
                {
                    AccountTextbox.Text = tr.ReadLine();
                    tr.Close();
                }
            }

            // Building the list sets SelectedIndex, which raises SiteCombobox_SelectedIndexChanged
            // when the index changes, so Server and WebSite are filled before UserCanLogin reads
            // them.
            PopulateSiteCombo(RVMSite);
            UserCanAuthenticate = UserCanLogin();  //is the connection good
            if (UserCanAuthenticate)
            {
                // Version holds the string that UserCanLogin got from RemoteServices.Version, so
                // the title shows it only when that check passed.
                Text = Text + " (version:" +Version + ")";
            }
        }

        private string ReadXML()
        {
            Utilities util = new Utilities();
            // PopulateSiteCombo treats a null or empty result as having no sites file.
            return util.ReadInitializationFile(Utilities.GetRunDirectory(true) + "ConfigurationData\\" + SITES_FILENAME);
            
        }

        private string GetUserSelectedSite()
        {
            string UserSelectedSiteFile = "";
            Utilities util = new Utilities();
            string USER_DIR = Utilities.ConfigurationDir +
                        "\\ConfigurationData";
            UserSelectedSiteFile = USER_DIR + "\\" + USER_SELECTED_FILENAME;
            string UserSelectedSite = string.Empty;
            // With no saved file the result is empty, and PopulateSiteCombo then selects the first
            // item.
            if (File.Exists(UserSelectedSiteFile))
            {
                UserSelectedSite = util.ReadInitializationFile(UserSelectedSiteFile);
            }
            util = null;
            return UserSelectedSite;
        }

        private void PopulateSiteCombo(string RVMSite)
        {
            string XML = ReadXML();
            string SelectedSite = GetUserSelectedSite();

            // A non-empty RVMSite goes first in the list, either as "site@server" or as a bare
            // site name that keeps the default host. For example, "Alpha@h1" gives item Alpha with
            // value h1, and "a@b@c" gives site a on server b, because only the first two pieces
            // are used.
            if (RVMSite != null && RVMSite != "")
            {
                string Server = "models.modelhost.example";
                string siteName = RVMSite;
                if (RVMSite.Contains('@'))
                {
                    string[] tokens = RVMSite.Split('@');
                    siteName = tokens[0];
                    Server = tokens[1];
                }
                ComboBoxItem item = new ComboBoxItem(siteName, Server);
                SiteCombobox.Items.Add(item);
                SiteCombobox.SelectedIndex = 0;
            }

            if (XML != "" && XML != null)
            {
                XDocument ConfigXDoc = XDocument.Parse(XML);
                string svrtemp = string.Empty;
                string sitetemp = string.Empty;
                // Descendants walks the elements in document order, so a server and a sitename are
                // paired as soon as both have been seen, in either order. A repeated element
                // overwrites its pending value before the pair is complete. For example, server h1
                // followed by sitename A adds item A with value h1.
                foreach (XElement vi in ConfigXDoc.Descendants())
                {
                    if (string.Compare("server", vi.Name.ToString(), true) == 0)
                    {
                        svrtemp = vi.Value;
                    }

                    if (string.Compare("sitename", vi.Name.ToString(), true) == 0)
                    {
                        sitetemp = vi.Value;
                    }

                    // An element with empty text never fills its half, so it cannot complete a
                    // pair. Both halves are cleared after each pair, whether or not the item was
                    // added.
                    if (svrtemp != string.Empty && sitetemp != string.Empty)
                    {
                        ComboBoxItem item = new ComboBoxItem(sitetemp, svrtemp);
                        // FindStringExact is a case-insensitive whole-name match. A site already added
                        // from RVMSite wins, and so does any earlier item with the same name.
                        if (SiteCombobox.FindStringExact(sitetemp) == -1)
                        {
                            SiteCombobox.Items.Add(item);
                        }                        

                        svrtemp = string.Empty;
                        sitetemp = string.Empty;
                    }
                }
            }

            // An empty list gets one built-in site on the default host. The box is locked whenever
            // there is only one item, because there is nothing to choose.
            if (SiteCombobox.Items.Count == 0)
            {
                ComboBoxItem item = new ComboBoxItem("Solrotec_V16","models.modelhost.example");
                SiteCombobox.Items.Add(item);
                SiteCombobox.Enabled = false;
            }
            else if (SiteCombobox.Items.Count == 1)
            {
                SiteCombobox.Enabled = false;
            }

            // The saved site name is selected if the list holds it, otherwise the first item is
            // selected.
            SiteCombobox.SelectedIndex = SiteCombobox.FindStringExact(SelectedSite) == -1 ? 0 : SiteCombobox.FindStringExact(SelectedSite);
        }


        /// <summary>
        /// Returns true only when all four properties are set, Version returns a non-empty string
        /// and Login returns a non-empty string. Login's validated flag is not read here. Any
        /// exception is reported and treated as false.
        /// </summary>
        public bool UserCanLogin()
        {
            // Check the URL and such; return TRUE if they are set properly
            try
            {
                if (String.IsNullOrEmpty(AccountName) ||
                   String.IsNullOrEmpty(Password) ||
                   String.IsNullOrEmpty(Server) ||
                   String.IsNullOrEmpty(WebSite)) return false;

                if (RemoteServices != null)
                {
                    // Setting the default server, overridden for testing
                    if (!string.IsNullOrEmpty(ServerComm.OVERRIDE_SITE))
                    {
                        RemoteServices.SetDefaultSite(ServerComm.OVERRIDE_SITE);
                    }
                    else
                    {
                        RemoteServices.SetDefaultServer(Server);
                    }
                    // The comparison ignores case, so "[Default]" also keeps the site that was set
                    // just before.
                    if (WebSite.ToLower() != "[default]") RemoteServices.SetDefaultSite(WebSite);

                    // Check the SERVER/SITE:  to do this, merely send a string and see
                    // if we get a VALID response.
                    Version = RemoteServices.Version();
                    if (Version == "") { return false; }

                    int Validated = -1;
                    string VerStr = RemoteServices.Login(AccountName, Password, out Validated);
                    if (VerStr != "") return true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.Report("Unspecified error communicating with server", e);
            }
            // Something bad happened, treat it as a false auth!!
            return false;
        }

        #region Form Elements
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox AccountTextbox;
        private System.Windows.Forms.TextBox PasswordTextbox;
        private System.Windows.Forms.ComboBox SiteCombobox;
        private System.Windows.Forms.Button LoginButton;
        private System.Windows.Forms.PictureBox VerisignSeal;
        private System.Windows.Forms.Label SiteLabel;
        private System.Windows.Forms.TextBox ServerTextbox;
        private BackgroundWorker backgroundWorker1;

        /// <summary>
        /// Runs on the UI thread, so the Version and Login calls hold up the dialog while the wait
        /// cursor shows.
        /// </summary>
        private void LoginButton_Click(object sender,
                                       EventArgs e)
        {
            // Check the account name, password and server, if all OK set the globals and
            // close the form.

            // The account name, password, server and site are required
            AccountTextbox.BackColor = System.Drawing.Color.White;
            PasswordTextbox.BackColor = System.Drawing.Color.White;
            ServerTextbox.BackColor = System.Drawing.Color.White;
            SiteCombobox.BackColor = Color.White;

            // The checks run in the order account, password, server, site. The first empty field
            // stops the click, and after the white reset above it is the only field marked in
            // wheat.
            if (string.IsNullOrEmpty(AccountTextbox.Text))
            {
                MessageBox.Show("An account name is required for server login", "Missing Account Name", MessageBoxButtons.OK, MessageBoxIcon.Information);
                AccountTextbox.BackColor = System.Drawing.Color.Wheat;
                return;
            }

            if (String.IsNullOrEmpty(PasswordTextbox.Text))
            {
                MessageBox.Show("A password is required for server login", "Missing Password", MessageBoxButtons.OK, MessageBoxIcon.Information);
                PasswordTextbox.BackColor = System.Drawing.Color.Wheat;
                return;
            }

            if (String.IsNullOrEmpty(ServerTextbox.Text))
            {
                MessageBox.Show("A server address is required for login", "Missing Server Address", MessageBoxButtons.OK, MessageBoxIcon.Information);
                ServerTextbox.BackColor = System.Drawing.Color.Wheat;
                return;
            }

            if (String.IsNullOrEmpty(SiteCombobox.Text))
            {
                MessageBox.Show("A site name is required for login", "Missing Site Name", MessageBoxButtons.OK, MessageBoxIcon.Information);
                SiteCombobox.BackColor = System.Drawing.Color.Wheat;
                return;
            }

            // These settings come from the form controls, not the properties. SSL is switched on
            // by passing 1, the integer value of true.
            RemoteServices.SetDefaultServer(ServerTextbox.Text);

            RemoteServices.SetDefaultSite(SiteCombobox.Text);
            RemoteServices.SetUsingSSL(Convert.ToInt32(true));
            //SERVER REQUESTS CAN TAKE TIME, SET AN INDICATION TO THE USER
            Application.UseWaitCursor = true;

            try
            {
                RemoteServices.Version();

                if (RemoteServices.Version() == string.Empty)
                {
                    MessageBox.Show("The server/site as requested is not available, please check your settings or contact an administrator", "Server/Site Not Available", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Application.UseWaitCursor = false;
                    return;
                }

                // Login reports success through the out flag: zero means the login was rejected
                // and VerStr is shown as the message, while any non-zero value counts as valid.
                int Validated = 0;
                string VerStr = RemoteServices.Login(AccountTextbox.Text,
                    PasswordTextbox.Text, out Validated); // vers string 
                if (!Convert.ToBoolean(Validated))
                {
                    MessageBox.Show(VerStr, "Invalid Login Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Application.UseWaitCursor = false;
                    return;
                }
                else
                {
                    // The properties are copied from the controls only on this path, so a rejected
                    // login leaves AccountName and Password as they were.
                    AccountName = AccountTextbox.Text;
                    Password = PasswordTextbox.Text;
                    Server = ServerTextbox.Text;
                    WebSite = SiteCombobox.Text;
                }
            }
            catch (Exception ex)
            {
                // Each early exit clears the wait cursor before returning, because UseWaitCursor
                // applies to the whole application and would otherwise stay on.
                ErrorHandler.Report("Authentication Exception", ex);
                Application.UseWaitCursor = false;
                return;
            }

            Application.UseWaitCursor = false;

            UserAuthenticated = true;
            Utilities Util = new Utilities();
            string USER_DIR = Utilities.ConfigurationDir +
                              "\\ConfigurationData";

            Directory.CreateDirectory(USER_DIR);
            // The file is overwritten with the account name alone; the constructor reads this line
            // back the next time the form opens.
            TextWriter tw = new StreamWriter(USER_DIR + "\\" + USER_FILENAME);
            if (tw != null)
            {
                tw.WriteLine(AccountName);
                tw.Close();
            }
            // Setting DialogResult lets a ShowDialog caller see OK; closing the dialog without
            // logging in leaves the default result.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Also runs during PopulateSiteCombo, so the automatic first selection is saved too. The
        /// old file is deleted and then rewritten with the new site name, so it holds the latest
        /// choice for GetUserSelectedSite to read on the next start.
        /// </summary>
        private void SiteCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Utilities Util = new Utilities();
            string USER_DIR = Utilities.ConfigurationDir +
                              "\\ConfigurationData";

            Directory.CreateDirectory(USER_DIR);
            string UserSelectedSiteFile = USER_DIR + "\\" + USER_SELECTED_FILENAME;
            if (File.Exists(UserSelectedSiteFile))
                File.Delete(UserSelectedSiteFile);

            // Every item this class adds is a ComboBoxItem, and the box is a drop-down list, so
            // the selected item can be cast.
            ComboBoxItem item = (ComboBoxItem)SiteCombobox.SelectedItem;
            Server = item.Value.ToString();
            WebSite = item.Text;
            ServerTextbox.Text = item.Value.ToString();
            

            StreamWriter sw = new StreamWriter(UserSelectedSiteFile);
            sw.Write(item.Text);
            sw.Close();
        }

        private void ServerLogin_KeyDown(object sender, KeyEventArgs e)
        {
            var keyArg = e.KeyCode;

            e.Handled = false;
        }
        #endregion Form Elements

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose call; base.Dispose
            // then releases the form and its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.AccountTextbox = new System.Windows.Forms.TextBox();
            this.PasswordTextbox = new System.Windows.Forms.TextBox();
            this.SiteCombobox = new System.Windows.Forms.ComboBox();
            this.LoginButton = new System.Windows.Forms.Button();
            this.SiteLabel = new System.Windows.Forms.Label();
            this.ServerTextbox = new System.Windows.Forms.TextBox();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            VerisignSeal = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(VerisignSeal)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(61, 11);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(464, 50);
            this.label1.TabIndex = 0;
            this.label1.Text = "Execution of services on a remote server requires user authentication.  Please pr" +
    "ovide your account name and password below.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(101, 75);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 17);
            this.label2.TabIndex = 1;
            this.label2.Text = "Account";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(93, 103);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 17);
            this.label3.TabIndex = 2;
            this.label3.Text = "Password";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(113, 133);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(50, 17);
            this.label4.TabIndex = 3;
            this.label4.Text = "Server";
            // 
            // AccountTextbox
            // 
            this.AccountTextbox.Location = new System.Drawing.Point(173, 69);
            this.AccountTextbox.Margin = new System.Windows.Forms.Padding(4);
            this.AccountTextbox.Name = "AccountTextbox";
            this.AccountTextbox.Size = new System.Drawing.Size(244, 22);
            this.AccountTextbox.TabIndex = 4;
            // 
            // PasswordTextbox
            // 
            this.PasswordTextbox.Location = new System.Drawing.Point(173, 100);
            this.PasswordTextbox.Margin = new System.Windows.Forms.Padding(4);
            this.PasswordTextbox.Name = "PasswordTextbox";
            this.PasswordTextbox.PasswordChar = '*';
            this.PasswordTextbox.Size = new System.Drawing.Size(244, 22);
            this.PasswordTextbox.TabIndex = 5;
            // 
            // SiteCombobox
            // 
            this.SiteCombobox.DropDownHeight = 300;
            this.SiteCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SiteCombobox.FormattingEnabled = true;
            this.SiteCombobox.IntegralHeight = false;
            this.SiteCombobox.Location = new System.Drawing.Point(173, 161);
            this.SiteCombobox.Margin = new System.Windows.Forms.Padding(4);
            this.SiteCombobox.Name = "SiteCombobox";
            this.SiteCombobox.Size = new System.Drawing.Size(244, 24);
            this.SiteCombobox.TabIndex = 6;
            this.SiteCombobox.SelectedIndexChanged += new System.EventHandler(this.SiteCombobox_SelectedIndexChanged);
            // 
            // LoginButton
            // 
            this.LoginButton.Location = new System.Drawing.Point(259, 207);
            this.LoginButton.Margin = new System.Windows.Forms.Padding(4);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Size = new System.Drawing.Size(100, 28);
            this.LoginButton.TabIndex = 7;
            this.LoginButton.Text = "Login";
            this.LoginButton.UseVisualStyleBackColor = true;
            this.LoginButton.Click += new System.EventHandler(this.LoginButton_Click);
            // 
            // SiteLabel
            // 
            this.SiteLabel.AutoSize = true;
            this.SiteLabel.Location = new System.Drawing.Point(131, 165);
            this.SiteLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.SiteLabel.Name = "SiteLabel";
            this.SiteLabel.Size = new System.Drawing.Size(32, 17);
            this.SiteLabel.TabIndex = 9;
            this.SiteLabel.Text = "Site";
            // 
            // ServerTextbox
            // 
            this.ServerTextbox.Enabled = false;
            this.ServerTextbox.Location = new System.Drawing.Point(173, 130);
            this.ServerTextbox.Margin = new System.Windows.Forms.Padding(4);
            this.ServerTextbox.Name = "ServerTextbox";
            this.ServerTextbox.ReadOnly = true;
            this.ServerTextbox.Size = new System.Drawing.Size(244, 22);
            this.ServerTextbox.TabIndex = 10;
            this.ServerTextbox.Text = "models.modelhost.example";
            // 
            // VerisignSeal
            // 
            VerisignSeal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            VerisignSeal.Image = global::Belnevan.Client.MIL.ServiceExecutionLayer.Properties.Resources.godaddy_secured_seal;
            VerisignSeal.Location = new System.Drawing.Point(443, 97);
            VerisignSeal.Margin = new System.Windows.Forms.Padding(4);
            VerisignSeal.Name = "VerisignSeal";
            VerisignSeal.Size = new System.Drawing.Size(133, 59);
            VerisignSeal.TabIndex = 8;
            VerisignSeal.TabStop = false;
            // 
            // ServerLogin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 250);
            this.Controls.Add(this.ServerTextbox);
            this.Controls.Add(this.SiteLabel);
            this.Controls.Add(VerisignSeal);
            this.Controls.Add(this.LoginButton);
            this.Controls.Add(this.SiteCombobox);
            this.Controls.Add(this.PasswordTextbox);
            this.Controls.Add(this.AccountTextbox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "ServerLogin";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Server Authentication";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ServerLogin_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(VerisignSeal)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
