namespace ZalnoTo.lanteTor.SiLAServiceRunner
{
    partial class FormMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.toolStripContainerMain = new System.Windows.Forms.ToolStripContainer();
            this.panelMain = new System.Windows.Forms.Panel();
            this.grpSingleDevice = new System.Windows.Forms.GroupBox();
            this.lblDeviceState = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblActive = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblProcessed = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.edtBaseAddress = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtDeviceId = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblState = new System.Windows.Forms.Label();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageOverview = new System.Windows.Forms.TabPage();
            this.chkEnableAll = new System.Windows.Forms.CheckBox();
            this.dataGridViewOverview = new System.Windows.Forms.DataGridView();
            this.ColumnEnabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnBaseAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCommandQueueLength = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnParallelCommands = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCreated = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnDeviceId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnDeviceState = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCommandsProcessed = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCommandsActive = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPageLogging = new System.Windows.Forms.TabPage();
            this.toolStripContainerLogging = new System.Windows.Forms.ToolStripContainer();
            this.richTextBoxLogging = new System.Windows.Forms.RichTextBox();
            this.toolStripTopLogging = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonOn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonClearLogging = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonOpenLogFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSendLogFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripTopMain = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonLoadConfig = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonStart = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDispose = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonAbout = new System.Windows.Forms.ToolStripButton();
            this.saveFileDialogConfig = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialogConfig = new System.Windows.Forms.OpenFileDialog();
            this.toolStripContainerMain.ContentPanel.SuspendLayout();
            this.toolStripContainerMain.TopToolStripPanel.SuspendLayout();
            this.toolStripContainerMain.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.grpSingleDevice.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tabPageOverview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewOverview)).BeginInit();
            this.tabPageLogging.SuspendLayout();
            this.toolStripContainerLogging.ContentPanel.SuspendLayout();
            this.toolStripContainerLogging.TopToolStripPanel.SuspendLayout();
            this.toolStripContainerLogging.SuspendLayout();
            this.toolStripTopLogging.SuspendLayout();
            this.toolStripTopMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainerMain
            // 
            // 
            // toolStripContainerMain.ContentPanel
            // 
            this.toolStripContainerMain.ContentPanel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.toolStripContainerMain.ContentPanel.Controls.Add(this.panelMain);
            this.toolStripContainerMain.ContentPanel.Margin = new System.Windows.Forms.Padding(2);
            this.toolStripContainerMain.ContentPanel.Size = new System.Drawing.Size(1296, 573);
            this.toolStripContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainerMain.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainerMain.Margin = new System.Windows.Forms.Padding(2);
            this.toolStripContainerMain.Name = "toolStripContainerMain";
            this.toolStripContainerMain.Size = new System.Drawing.Size(1296, 598);
            this.toolStripContainerMain.TabIndex = 0;
            this.toolStripContainerMain.Text = "toolStripContainer1";
            // 
            // toolStripContainerMain.TopToolStripPanel
            // 
            this.toolStripContainerMain.TopToolStripPanel.Controls.Add(this.toolStripTopMain);
            // 
            // panelMain
            // 
            this.panelMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMain.BackColor = System.Drawing.SystemColors.Control;
            this.panelMain.Controls.Add(this.grpSingleDevice);
            this.panelMain.Controls.Add(this.tabControlMain);
            this.panelMain.Location = new System.Drawing.Point(3, 3);
            this.panelMain.Margin = new System.Windows.Forms.Padding(2);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(1291, 567);
            this.panelMain.TabIndex = 0;
            // 
            // grpSingleDevice
            // 
            this.grpSingleDevice.Controls.Add(this.lblDeviceState);
            this.grpSingleDevice.Controls.Add(this.label4);
            this.grpSingleDevice.Controls.Add(this.lblActive);
            this.grpSingleDevice.Controls.Add(this.label5);
            this.grpSingleDevice.Controls.Add(this.lblProcessed);
            this.grpSingleDevice.Controls.Add(this.label3);
            this.grpSingleDevice.Controls.Add(this.edtBaseAddress);
            this.grpSingleDevice.Controls.Add(this.label2);
            this.grpSingleDevice.Controls.Add(this.txtDeviceId);
            this.grpSingleDevice.Controls.Add(this.label1);
            this.grpSingleDevice.Controls.Add(this.lblState);
            this.grpSingleDevice.Location = new System.Drawing.Point(0, 0);
            this.grpSingleDevice.Name = "grpSingleDevice";
            this.grpSingleDevice.Padding = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.grpSingleDevice.Size = new System.Drawing.Size(1287, 40);
            this.grpSingleDevice.TabIndex = 1;
            this.grpSingleDevice.TabStop = false;
            this.grpSingleDevice.Text = "groupBox1";
            // 
            // lblDeviceState
            // 
            this.lblDeviceState.AutoSize = true;
            this.lblDeviceState.Location = new System.Drawing.Point(888, 22);
            this.lblDeviceState.Name = "lblDeviceState";
            this.lblDeviceState.Size = new System.Drawing.Size(54, 13);
            this.lblDeviceState.TabIndex = 10;
            this.lblDeviceState.Text = "undefined";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(812, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(70, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Device state:";
            // 
            // lblActive
            // 
            this.lblActive.AutoSize = true;
            this.lblActive.Location = new System.Drawing.Point(1256, 22);
            this.lblActive.Name = "lblActive";
            this.lblActive.Size = new System.Drawing.Size(13, 13);
            this.lblActive.TabIndex = 8;
            this.lblActive.Text = "0";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(1156, 22);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(94, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Active commands:";
            // 
            // lblProcessed
            // 
            this.lblProcessed.AutoSize = true;
            this.lblProcessed.Location = new System.Drawing.Point(1106, 22);
            this.lblProcessed.Name = "lblProcessed";
            this.lblProcessed.Size = new System.Drawing.Size(13, 13);
            this.lblProcessed.TabIndex = 6;
            this.lblProcessed.Text = "0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(986, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(114, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Processed commands:";
            // 
            // edtBaseAddress
            // 
            this.edtBaseAddress.Location = new System.Drawing.Point(446, 20);
            this.edtBaseAddress.Name = "edtBaseAddress";
            this.edtBaseAddress.Size = new System.Drawing.Size(349, 20);
            this.edtBaseAddress.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(338, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(102, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Base address (URI):";
            // 
            // txtDeviceId
            // 
            this.txtDeviceId.Location = new System.Drawing.Point(186, 20);
            this.txtDeviceId.Name = "txtDeviceId";
            this.txtDeviceId.ReadOnly = true;
            this.txtDeviceId.Size = new System.Drawing.Size(135, 20);
            this.txtDeviceId.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(99, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(81, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "SiLA device ID:";
            // 
            // lblState
            // 
            this.lblState.AutoSize = true;
            this.lblState.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lblState.Location = new System.Drawing.Point(9, 24);
            this.lblState.Name = "lblState";
            this.lblState.Size = new System.Drawing.Size(0, 13);
            this.lblState.TabIndex = 0;
            // 
            // tabControlMain
            // 
            this.tabControlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlMain.Controls.Add(this.tabPageOverview);
            this.tabControlMain.Controls.Add(this.tabPageLogging);
            this.tabControlMain.Location = new System.Drawing.Point(0, 45);
            this.tabControlMain.Margin = new System.Windows.Forms.Padding(2);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Size = new System.Drawing.Size(1291, 525);
            this.tabControlMain.TabIndex = 0;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.OnTabControlSelectedIndexChanged);
            // 
            // tabPageOverview
            // 
            this.tabPageOverview.Controls.Add(this.chkEnableAll);
            this.tabPageOverview.Controls.Add(this.dataGridViewOverview);
            this.tabPageOverview.Location = new System.Drawing.Point(4, 22);
            this.tabPageOverview.Margin = new System.Windows.Forms.Padding(2);
            this.tabPageOverview.Name = "tabPageOverview";
            this.tabPageOverview.Padding = new System.Windows.Forms.Padding(2);
            this.tabPageOverview.Size = new System.Drawing.Size(1283, 499);
            this.tabPageOverview.TabIndex = 1;
            this.tabPageOverview.Text = "Services";
            this.tabPageOverview.UseVisualStyleBackColor = true;
            // 
            // chkEnableAll
            // 
            this.chkEnableAll.AutoSize = true;
            this.chkEnableAll.Location = new System.Drawing.Point(63, 30);
            this.chkEnableAll.Name = "chkEnableAll";
            this.chkEnableAll.Size = new System.Drawing.Size(15, 14);
            this.chkEnableAll.TabIndex = 1;
            this.chkEnableAll.UseVisualStyleBackColor = true;
            this.chkEnableAll.CheckedChanged += new System.EventHandler(this.OnChkEnableAllChanged);
            // 
            // dataGridViewOverview
            // 
            this.dataGridViewOverview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewOverview.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridViewOverview.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.AliceBlue;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewOverview.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewOverview.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewOverview.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnEnabled,
            this.ColumnType,
            this.ColumnBaseAddress,
            this.ColumnCommandQueueLength,
            this.ColumnParallelCommands,
            this.ColumnCreated,
            this.ColumnDeviceId,
            this.ColumnDeviceState,
            this.ColumnCommandsProcessed,
            this.ColumnCommandsActive});
            this.dataGridViewOverview.EnableHeadersVisualStyles = false;
            this.dataGridViewOverview.Location = new System.Drawing.Point(4, 4);
            this.dataGridViewOverview.Margin = new System.Windows.Forms.Padding(2);
            this.dataGridViewOverview.Name = "dataGridViewOverview";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.AliceBlue;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewOverview.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewOverview.RowTemplate.Height = 24;
            this.dataGridViewOverview.Size = new System.Drawing.Size(1275, 491);
            this.dataGridViewOverview.TabIndex = 0;
            this.dataGridViewOverview.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnCellContentClicked);
            this.dataGridViewOverview.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.OnDatagridDataError);
            this.dataGridViewOverview.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.OnDataGridRowsAdded);
            // 
            // ColumnEnabled
            // 
            this.ColumnEnabled.Frozen = true;
            this.ColumnEnabled.HeaderText = "Enabled         ";
            this.ColumnEnabled.Name = "ColumnEnabled";
            this.ColumnEnabled.Width = 50;
            // 
            // ColumnType
            // 
            this.ColumnType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnType.FillWeight = 25F;
            this.ColumnType.HeaderText = "Type";
            this.ColumnType.MaxDropDownItems = 15;
            this.ColumnType.MinimumWidth = 80;
            this.ColumnType.Name = "ColumnType";
            // 
            // ColumnBaseAddress
            // 
            this.ColumnBaseAddress.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnBaseAddress.FillWeight = 75F;
            this.ColumnBaseAddress.HeaderText = "Base address";
            this.ColumnBaseAddress.MinimumWidth = 250;
            this.ColumnBaseAddress.Name = "ColumnBaseAddress";
            // 
            // ColumnCommandQueueLength
            // 
            this.ColumnCommandQueueLength.HeaderText = "Command queue length";
            this.ColumnCommandQueueLength.Name = "ColumnCommandQueueLength";
            this.ColumnCommandQueueLength.Width = 65;
            // 
            // ColumnParallelCommands
            // 
            this.ColumnParallelCommands.HeaderText = "Parallel commands";
            this.ColumnParallelCommands.Name = "ColumnParallelCommands";
            this.ColumnParallelCommands.Width = 65;
            // 
            // ColumnCreated
            // 
            this.ColumnCreated.HeaderText = "Run";
            this.ColumnCreated.Name = "ColumnCreated";
            this.ColumnCreated.ReadOnly = true;
            this.ColumnCreated.Width = 35;
            // 
            // ColumnDeviceId
            // 
            this.ColumnDeviceId.HeaderText = "Device ID";
            this.ColumnDeviceId.Name = "ColumnDeviceId";
            this.ColumnDeviceId.ReadOnly = true;
            this.ColumnDeviceId.Width = 140;
            // 
            // ColumnDeviceState
            // 
            this.ColumnDeviceState.HeaderText = "Device state";
            this.ColumnDeviceState.Name = "ColumnDeviceState";
            this.ColumnDeviceState.ReadOnly = true;
            this.ColumnDeviceState.Width = 95;
            // 
            // ColumnCommandsProcessed
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.ColumnCommandsProcessed.DefaultCellStyle = dataGridViewCellStyle3;
            this.ColumnCommandsProcessed.HeaderText = "Processed";
            this.ColumnCommandsProcessed.Name = "ColumnCommandsProcessed";
            this.ColumnCommandsProcessed.ReadOnly = true;
            this.ColumnCommandsProcessed.Width = 65;
            // 
            // ColumnCommandsActive
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.ColumnCommandsActive.DefaultCellStyle = dataGridViewCellStyle4;
            this.ColumnCommandsActive.HeaderText = "Active";
            this.ColumnCommandsActive.Name = "ColumnCommandsActive";
            this.ColumnCommandsActive.ReadOnly = true;
            this.ColumnCommandsActive.Width = 65;
            // 
            // tabPageLogging
            // 
            this.tabPageLogging.Controls.Add(this.toolStripContainerLogging);
            this.tabPageLogging.Location = new System.Drawing.Point(4, 22);
            this.tabPageLogging.Margin = new System.Windows.Forms.Padding(2);
            this.tabPageLogging.Name = "tabPageLogging";
            this.tabPageLogging.Padding = new System.Windows.Forms.Padding(2);
            this.tabPageLogging.Size = new System.Drawing.Size(1283, 499);
            this.tabPageLogging.TabIndex = 0;
            this.tabPageLogging.Text = "Logging";
            this.tabPageLogging.UseVisualStyleBackColor = true;
            // 
            // toolStripContainerLogging
            // 
            // 
            // toolStripContainerLogging.ContentPanel
            // 
            this.toolStripContainerLogging.ContentPanel.Controls.Add(this.richTextBoxLogging);
            this.toolStripContainerLogging.ContentPanel.Margin = new System.Windows.Forms.Padding(2);
            this.toolStripContainerLogging.ContentPanel.Size = new System.Drawing.Size(1279, 470);
            this.toolStripContainerLogging.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainerLogging.Location = new System.Drawing.Point(2, 2);
            this.toolStripContainerLogging.Margin = new System.Windows.Forms.Padding(2);
            this.toolStripContainerLogging.Name = "toolStripContainerLogging";
            this.toolStripContainerLogging.Size = new System.Drawing.Size(1279, 495);
            this.toolStripContainerLogging.TabIndex = 0;
            this.toolStripContainerLogging.Text = "toolStripContainer1";
            // 
            // toolStripContainerLogging.TopToolStripPanel
            // 
            this.toolStripContainerLogging.TopToolStripPanel.Controls.Add(this.toolStripTopLogging);
            // 
            // richTextBoxLogging
            // 
            this.richTextBoxLogging.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxLogging.Location = new System.Drawing.Point(-2, 3);
            this.richTextBoxLogging.Margin = new System.Windows.Forms.Padding(2);
            this.richTextBoxLogging.Name = "richTextBoxLogging";
            this.richTextBoxLogging.Size = new System.Drawing.Size(1283, 473);
            this.richTextBoxLogging.TabIndex = 0;
            this.richTextBoxLogging.Text = "";
            // 
            // toolStripTopLogging
            // 
            this.toolStripTopLogging.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStripTopLogging.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripTopLogging.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonOn,
            this.toolStripButtonClearLogging,
            this.toolStripButtonOpenLogFile,
            this.toolStripButtonSendLogFile});
            this.toolStripTopLogging.Location = new System.Drawing.Point(0, 0);
            this.toolStripTopLogging.Name = "toolStripTopLogging";
            this.toolStripTopLogging.Size = new System.Drawing.Size(1279, 25);
            this.toolStripTopLogging.Stretch = true;
            this.toolStripTopLogging.TabIndex = 0;
            // 
            // toolStripButtonOn
            // 
            this.toolStripButtonOn.CheckOnClick = true;
            this.toolStripButtonOn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonOn.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonOn.Image")));
            this.toolStripButtonOn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonOn.Name = "toolStripButtonOn";
            this.toolStripButtonOn.Size = new System.Drawing.Size(27, 22);
            this.toolStripButtonOn.Text = "On";
            this.toolStripButtonOn.ToolTipText = "Enable listing of the log entries";
            // 
            // toolStripButtonClearLogging
            // 
            this.toolStripButtonClearLogging.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonClearLogging.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonClearLogging.Image")));
            this.toolStripButtonClearLogging.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonClearLogging.Name = "toolStripButtonClearLogging";
            this.toolStripButtonClearLogging.Size = new System.Drawing.Size(38, 22);
            this.toolStripButtonClearLogging.Text = "Clear";
            this.toolStripButtonClearLogging.ToolTipText = "Clear the log listing";
            this.toolStripButtonClearLogging.Click += new System.EventHandler(this.OnClearLogging);
            // 
            // toolStripButtonOpenLogFile
            // 
            this.toolStripButtonOpenLogFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonOpenLogFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonOpenLogFile.Image")));
            this.toolStripButtonOpenLogFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonOpenLogFile.Name = "toolStripButtonOpenLogFile";
            this.toolStripButtonOpenLogFile.Size = new System.Drawing.Size(79, 22);
            this.toolStripButtonOpenLogFile.Text = "Open log file";
            this.toolStripButtonOpenLogFile.ToolTipText = "Open the log file with the application assigned to the .log extension";
            this.toolStripButtonOpenLogFile.Click += new System.EventHandler(this.OnOpenLogFile);
            // 
            // toolStripButtonSendLogFile
            // 
            this.toolStripButtonSendLogFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonSendLogFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSendLogFile.Image")));
            this.toolStripButtonSendLogFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSendLogFile.Name = "toolStripButtonSendLogFile";
            this.toolStripButtonSendLogFile.Size = new System.Drawing.Size(88, 22);
            this.toolStripButtonSendLogFile.Text = "Mail to Service";
            this.toolStripButtonSendLogFile.ToolTipText = "Send the log file to the service";
            this.toolStripButtonSendLogFile.Click += new System.EventHandler(this.OnSendLogFile);
            // 
            // toolStripTopMain
            // 
            this.toolStripTopMain.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStripTopMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripTopMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonLoadConfig,
            this.toolStripButtonSave,
            this.toolStripButtonStart,
            this.toolStripButtonDispose,
            this.toolStripButtonAbout});
            this.toolStripTopMain.Location = new System.Drawing.Point(0, 0);
            this.toolStripTopMain.Name = "toolStripTopMain";
            this.toolStripTopMain.Size = new System.Drawing.Size(1296, 25);
            this.toolStripTopMain.Stretch = true;
            this.toolStripTopMain.TabIndex = 0;
            this.toolStripTopMain.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnMenuItemClicked);
            // 
            // toolStripButtonLoadConfig
            // 
            this.toolStripButtonLoadConfig.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonLoadConfig.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLoadConfig.Image")));
            this.toolStripButtonLoadConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLoadConfig.Name = "toolStripButtonLoadConfig";
            this.toolStripButtonLoadConfig.Size = new System.Drawing.Size(112, 22);
            this.toolStripButtonLoadConfig.Text = "Load configuration";
            this.toolStripButtonLoadConfig.Click += new System.EventHandler(this.OnLoadConfiguration);
            // 
            // toolStripButtonSave
            // 
            this.toolStripButtonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonSave.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSave.Image")));
            this.toolStripButtonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSave.Name = "toolStripButtonSave";
            this.toolStripButtonSave.Size = new System.Drawing.Size(110, 22);
            this.toolStripButtonSave.Text = "Save configuration";
            this.toolStripButtonSave.Click += new System.EventHandler(this.OnSaveConfiguration);
            // 
            // toolStripButtonStart
            // 
            this.toolStripButtonStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonStart.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStart.Image")));
            this.toolStripButtonStart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonStart.Name = "toolStripButtonStart";
            this.toolStripButtonStart.Size = new System.Drawing.Size(45, 22);
            this.toolStripButtonStart.Text = "Create";
            this.toolStripButtonStart.Click += new System.EventHandler(this.OnCreate);
            // 
            // toolStripButtonDispose
            // 
            this.toolStripButtonDispose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonDispose.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDispose.Image")));
            this.toolStripButtonDispose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDispose.Name = "toolStripButtonDispose";
            this.toolStripButtonDispose.Size = new System.Drawing.Size(52, 22);
            this.toolStripButtonDispose.Text = "Dispose";
            this.toolStripButtonDispose.Click += new System.EventHandler(this.OnDispose);
            // 
            // toolStripButtonAbout
            // 
            this.toolStripButtonAbout.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonAbout.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAbout.Image")));
            this.toolStripButtonAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAbout.Name = "toolStripButtonAbout";
            this.toolStripButtonAbout.Size = new System.Drawing.Size(44, 22);
            this.toolStripButtonAbout.Text = "About";
            this.toolStripButtonAbout.Click += new System.EventHandler(this.OnAbout);
            // 
            // saveFileDialogConfig
            // 
            this.saveFileDialogConfig.Filter = "SiLA web services configuration (*.xml) | *.xml";
            this.saveFileDialogConfig.Title = "Save SiLA web services configuration";
            // 
            // openFileDialogConfig
            // 
            this.openFileDialogConfig.Filter = "SiLA web services configuration (*.xml) | *.xml";
            this.openFileDialogConfig.Title = "Load SiLA web services configuration";
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1296, 598);
            this.Controls.Add(this.toolStripContainerMain);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SiLA Service Runner";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMainFormClosed);
            this.toolStripContainerMain.ContentPanel.ResumeLayout(false);
            this.toolStripContainerMain.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainerMain.TopToolStripPanel.PerformLayout();
            this.toolStripContainerMain.ResumeLayout(false);
            this.toolStripContainerMain.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.grpSingleDevice.ResumeLayout(false);
            this.grpSingleDevice.PerformLayout();
            this.tabControlMain.ResumeLayout(false);
            this.tabPageOverview.ResumeLayout(false);
            this.tabPageOverview.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewOverview)).EndInit();
            this.tabPageLogging.ResumeLayout(false);
            this.toolStripContainerLogging.ContentPanel.ResumeLayout(false);
            this.toolStripContainerLogging.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainerLogging.TopToolStripPanel.PerformLayout();
            this.toolStripContainerLogging.ResumeLayout(false);
            this.toolStripContainerLogging.PerformLayout();
            this.toolStripTopLogging.ResumeLayout(false);
            this.toolStripTopLogging.PerformLayout();
            this.toolStripTopMain.ResumeLayout(false);
            this.toolStripTopMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainerMain;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.TabControl tabControlMain;
        private System.Windows.Forms.TabPage tabPageLogging;
        private System.Windows.Forms.ToolStripContainer toolStripContainerLogging;
        private System.Windows.Forms.ToolStrip toolStripTopLogging;
        private System.Windows.Forms.TabPage tabPageOverview;
        private System.Windows.Forms.ToolStripButton toolStripButtonOn;
        private System.Windows.Forms.ToolStrip toolStripTopMain;
        private System.Windows.Forms.ToolStripButton toolStripButtonStart;
        private System.Windows.Forms.RichTextBox richTextBoxLogging;
        private System.Windows.Forms.ToolStripButton toolStripButtonClearLogging;
        private System.Windows.Forms.DataGridView dataGridViewOverview;
        private System.Windows.Forms.ToolStripButton toolStripButtonSave;
        private System.Windows.Forms.SaveFileDialog saveFileDialogConfig;
        private System.Windows.Forms.ToolStripButton toolStripButtonLoadConfig;
        private System.Windows.Forms.OpenFileDialog openFileDialogConfig;
        private System.Windows.Forms.ToolStripButton toolStripButtonDispose;
        private System.Windows.Forms.ToolStripButton toolStripButtonOpenLogFile;
        private System.Windows.Forms.ToolStripButton toolStripButtonSendLogFile;
        private System.Windows.Forms.GroupBox grpSingleDevice;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtDeviceId;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblState;
        private System.Windows.Forms.Label lblActive;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblProcessed;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox edtBaseAddress;
        private System.Windows.Forms.ToolStripButton toolStripButtonAbout;
        private System.Windows.Forms.Label lblDeviceState;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chkEnableAll;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnEnabled;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnType;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnBaseAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCommandQueueLength;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnParallelCommands;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnCreated;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDeviceId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDeviceState;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCommandsProcessed;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCommandsActive;
    }
}
