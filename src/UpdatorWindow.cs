/*
 * Runs a Windows Forms window that lists attached cameras and writes a chosen firmware file to the
 * cameras selected in that list. On load it creates the FlyCapture2 bus manager and an updator
 * event manager. It then fills a grid from three sources: bus enumeration, GigE discovery and
 * Camera Link queries. The grid is rebuilt whenever the bus reset callback fires. Clicking Update
 * copies each selected row into a FirmwareUpdateDataSet and starts one background thread per
 * camera, and a semaphore with a maximum count of one lets only one thread at a time run the
 * library update. Worker and library threads reach controls through Invoke, and the last worker to
 * finish raises an event that repopulates the grid, reports failures and reselects the updated
 * cameras by serial number.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FlyCapture2Managed;

namespace UpdatorGUI3
{
    /// <summary>
    /// The form owns the bus manager, the event manager and the loading window for its whole
    /// lifetime. Helpers that can be reached from library callbacks or update threads check
    /// InvokeRequired and re-enter themselves on the UI thread through one of the private delegates
    /// declared at the end of the class.
    /// </summary>
    public class UpdatorWindow : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label m_updatorGuiTitleLabel;
        private System.Windows.Forms.TableLayoutPanel m_windowLayoutPanel;
        private System.Windows.Forms.Label m_cameraListLabel;
        private System.Windows.Forms.Label m_companyInfoLabel;
        private System.Windows.Forms.Label m_progressLabel;
        private System.Windows.Forms.TableLayoutPanel m_progressLayoutPanel;
        private System.Windows.Forms.Label m_localProgressLabel;
        private System.Windows.Forms.Label m_globalProgressLabel;
        private System.Windows.Forms.Label m_currentOperationLabel;
        private System.Windows.Forms.Label m_currentOperationValue;
        private System.Windows.Forms.ProgressBar m_localProgressBar;
        private System.Windows.Forms.ProgressBar m_globalProgressBar;
        private System.Windows.Forms.TableLayoutPanel m_operationsLayoutPanel;
        private System.Windows.Forms.Label m_firmwareUpdateFileLabel;
        private System.Windows.Forms.TextBox m_firmwareUpdateFileValue;
        private System.Windows.Forms.Button m_openFileButton;
        private System.Windows.Forms.Button m_updateFirmwareButton;
        /// <summary>
        /// This combo box and m_partComboBox are hidden by InitializeModelAndPartComboBox, so no
        /// code path reads them.
        /// </summary>
        private System.Windows.Forms.ComboBox m_MOComboBox;
        private System.Windows.Forms.ComboBox m_partComboBox;
        private System.Windows.Forms.Button m_encryptFileButton;
        private System.Windows.Forms.Label m_textOptionsLabel;
        /// <summary>
        /// Its text is split on single spaces and each piece is appended to the library arguments
        /// in GenerateArguments. InitializeUpdatorData hides it, together with its label and the
        /// encrypt button.
        /// </summary>
        private System.Windows.Forms.TextBox m_textOptionsValue;
        /// <summary>
        /// Only updateLD2HeadControl enables this box. Its Checked state is passed straight to the
        /// library call for every camera in a batch.
        /// </summary>
        private System.Windows.Forms.CheckBox m_ladybug2HeadCheckBox;
        /// <summary>
        /// When checked, GenerateArguments adds the -clearMemChannel argument for each camera.
        /// </summary>
        private System.Windows.Forms.CheckBox m_clearMemoryChannelsCheckBox;
        private System.Windows.Forms.Label m_logLabel;
        private System.Windows.Forms.TextBox m_logTextBox;
        private System.Windows.Forms.TableLayoutPanel m_footLayoutPanel;
        private System.Windows.Forms.Button m_quitButton;
        private System.Windows.Forms.Label m_downloadLinkLabel;
        private System.Windows.Forms.LinkLabel m_downloadLink;
        private System.Windows.Forms.OpenFileDialog m_openFirmwareFileDialog;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label m_operationLabel;
        /// <summary>
        /// Other methods read cells by position: 0 node, 1 name, 2 interface type, 4 serial number.
        /// The column order set in InitializeComponent must stay in step with those indices.
        /// </summary>
        private System.Windows.Forms.DataGridView m_cameraListDataGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_columnNode;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_columnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_columnType;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_columnColor;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_columnSN;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_columnFirmwareVersion;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_columnFirmwareBuildDate;
        private System.Windows.Forms.Button m_refreshCameraListBtn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button m_forceIP;
        /// <summary>
        /// Shown with a progress bar while InitializeUpdatorData runs, then hidden. It is never
        /// closed here.
        /// </summary>
        private LoadingWindow m_loadingWindow;
        /// <summary>
        /// Handle returned by RegisterCallback. UpdatorWindowClosing passes it back to
        /// UnregisterCallback.
        /// </summary>
        private IntPtr m_busResetHandle;
        private ManagedBusManager m_busMgr;
        /// <summary>
        /// Wraps the updator library. It performs the updates, counts and describes Camera Link
        /// cameras, and raises log and progress events back into this form.
        /// </summary>
        private UpdatorEventsManager m_eventMgr;
        /// <summary>
        /// Set true only when every initialization step has succeeded. It gates
        /// updateLD2HeadControl and decides whether UpdatorWindowFirstUpdate closes the window.
        /// </summary>
        private bool m_initialized = false;

        /// <summary>
        /// Raised by the update thread that brings m_camerasToUpdate to zero. It is handled by
        /// OnMultipleCameraUpdateFinished on that worker thread.
        /// </summary>
        private event EventHandler m_finishedUpdatingMultipleCameras;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Serial numbers of the cameras in the current batch. ReselectCameras uses them to restore
        /// the selection after the grid is rebuilt.
        /// </summary>
        private List<String> m_selectedCameras;
        /// <summary>
        /// True while PopulateCameraList is rebuilding rows. It stops updateLD2HeadControl from
        /// inspecting the grid during that time.
        /// </summary>
        private bool m_populatingCameras = false;

        /// <summary>
        /// Created with an initial count of 0 and a maximum of 1. Each update thread waits on it
        /// and releases it when done, so at most one camera is written at a time.
        /// </summary>
        private Semaphore m_mySemaphore;
        /// <summary>
        /// Set to the number of selected rows when a batch starts. Each update thread decrements
        /// it, and it also tells OnBusReset whether a multi-camera batch is still running.
        /// </summary>
        private int m_camerasToUpdate = 0;
        /// <summary>
        /// Set true when a batch is confirmed. It becomes false if any camera's arguments cannot be
        /// built or the library returns nonzero, and ShowUpdateResult reads it at the end.
        /// </summary>
        private Boolean m_noError;

        public UpdatorWindow()
        {
            InitializeComponent();

            // Puts the controls into their idle state before any camera is known: list, file and
            // option controls are enabled, and the progress bars and operation text are disabled.
            PutControlsInUpdatingState(false);
        }


		#region Windows Control Generated Code

		/// <summary> Clean up any resources being used. </summary>
		protected override void Dispose( bool disposing )
		{
			// components holds designer-created components that have no parent control; the
			// controls themselves are disposed through the form's control tree by base.Dispose.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdatorWindow));
            this.m_updatorGuiTitleLabel = new System.Windows.Forms.Label();
            this.m_windowLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_cameraListDataGrid = new System.Windows.Forms.DataGridView();
            this.m_columnNode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_columnType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_columnColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_columnSN = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_columnFirmwareVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_columnFirmwareBuildDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_cameraListLabel = new System.Windows.Forms.Label();
            this.m_companyInfoLabel = new System.Windows.Forms.Label();
            this.m_refreshCameraListBtn = new System.Windows.Forms.Button();
            this.m_progressLabel = new System.Windows.Forms.Label();
            this.m_progressLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_localProgressLabel = new System.Windows.Forms.Label();
            this.m_globalProgressLabel = new System.Windows.Forms.Label();
            this.m_currentOperationLabel = new System.Windows.Forms.Label();
            this.m_currentOperationValue = new System.Windows.Forms.Label();
            this.m_localProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_globalProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_operationsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_MOComboBox = new System.Windows.Forms.ComboBox();
            this.m_ladybug2HeadCheckBox = new System.Windows.Forms.CheckBox();
            this.m_clearMemoryChannelsCheckBox = new System.Windows.Forms.CheckBox();
            this.m_encryptFileButton = new System.Windows.Forms.Button();
            this.m_textOptionsLabel = new System.Windows.Forms.Label();
            this.m_textOptionsValue = new System.Windows.Forms.TextBox();
            this.m_partComboBox = new System.Windows.Forms.ComboBox();
            this.m_logLabel = new System.Windows.Forms.Label();
            this.m_logTextBox = new System.Windows.Forms.TextBox();
            this.m_footLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_downloadLinkLabel = new System.Windows.Forms.Label();
            this.m_quitButton = new System.Windows.Forms.Button();
            this.m_downloadLink = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_updateFirmwareButton = new System.Windows.Forms.Button();
            this.m_openFileButton = new System.Windows.Forms.Button();
            this.m_firmwareUpdateFileValue = new System.Windows.Forms.TextBox();
            this.m_firmwareUpdateFileLabel = new System.Windows.Forms.Label();
            this.m_operationLabel = new System.Windows.Forms.Label();
            this.m_openFirmwareFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.m_forceIP = new System.Windows.Forms.Button();
            this.m_windowLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_cameraListDataGrid)).BeginInit();
            this.m_progressLayoutPanel.SuspendLayout();
            this.m_operationsLayoutPanel.SuspendLayout();
            this.m_footLayoutPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_updatorGuiTitleLabel
            // 
            this.m_updatorGuiTitleLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.m_updatorGuiTitleLabel.AutoSize = true;
            this.m_updatorGuiTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_updatorGuiTitleLabel.Location = new System.Drawing.Point(392, 0);
            this.m_updatorGuiTitleLabel.Name = "m_updatorGuiTitleLabel";
            this.m_updatorGuiTitleLabel.Size = new System.Drawing.Size(107, 20);
            this.m_updatorGuiTitleLabel.TabIndex = 1;
            this.m_updatorGuiTitleLabel.Text = "UpdatorGUI";
            // 
            // m_windowLayoutPanel
            // 
            this.m_windowLayoutPanel.ColumnCount = 1;
            this.m_windowLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_windowLayoutPanel.Controls.Add(this.m_cameraListDataGrid, 0, 3);
            this.m_windowLayoutPanel.Controls.Add(this.m_cameraListLabel, 0, 2);
            this.m_windowLayoutPanel.Controls.Add(this.m_updatorGuiTitleLabel, 0, 0);
            this.m_windowLayoutPanel.Controls.Add(this.m_companyInfoLabel, 0, 1);
            this.m_windowLayoutPanel.Controls.Add(this.m_progressLabel, 0, 5);
            this.m_windowLayoutPanel.Controls.Add(this.m_progressLayoutPanel, 0, 6);
            this.m_windowLayoutPanel.Controls.Add(this.m_operationsLayoutPanel, 0, 9);
            this.m_windowLayoutPanel.Controls.Add(this.m_logLabel, 0, 11);
            this.m_windowLayoutPanel.Controls.Add(this.m_logTextBox, 0, 12);
            this.m_windowLayoutPanel.Controls.Add(this.m_footLayoutPanel, 0, 13);
            this.m_windowLayoutPanel.Controls.Add(this.tableLayoutPanel1, 0, 8);
            this.m_windowLayoutPanel.Controls.Add(this.m_operationLabel, 0, 7);
            this.m_windowLayoutPanel.Controls.Add(this.tableLayoutPanel2, 0, 4);
            this.m_windowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_windowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_windowLayoutPanel.Name = "m_windowLayoutPanel";
            this.m_windowLayoutPanel.RowCount = 14;
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_windowLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_windowLayoutPanel.Size = new System.Drawing.Size(892, 701);
            this.m_windowLayoutPanel.TabIndex = 2;
            // 
            // m_cameraListDataGrid
            // 
            this.m_cameraListDataGrid.AllowUserToAddRows = false;
            this.m_cameraListDataGrid.AllowUserToDeleteRows = false;
            this.m_cameraListDataGrid.AllowUserToResizeRows = false;
            this.m_cameraListDataGrid.BackgroundColor = System.Drawing.Color.White;
            this.m_cameraListDataGrid.ColumnHeadersHeight = 25;
            this.m_cameraListDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.m_cameraListDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.m_columnNode,
            this.m_columnName,
            this.m_columnType,
            this.m_columnColor,
            this.m_columnSN,
            this.m_columnFirmwareVersion,
            this.m_columnFirmwareBuildDate});
            this.m_cameraListDataGrid.Location = new System.Drawing.Point(10, 49);
            this.m_cameraListDataGrid.Margin = new System.Windows.Forms.Padding(10, 3, 10, 3);
            this.m_cameraListDataGrid.Name = "m_cameraListDataGrid";
            this.m_cameraListDataGrid.ReadOnly = true;
            this.m_cameraListDataGrid.RowHeadersVisible = false;
            this.m_cameraListDataGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.m_cameraListDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_cameraListDataGrid.Size = new System.Drawing.Size(872, 139);
            this.m_cameraListDataGrid.TabIndex = 3;
            this.m_cameraListDataGrid.SelectionChanged += new System.EventHandler(this.m_cameraListDataGrid_SelectionChanged);
            // 
            // m_columnNode
            // 
            this.m_columnNode.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.m_columnNode.HeaderText = "Node";
            this.m_columnNode.Name = "m_columnNode";
            this.m_columnNode.ReadOnly = true;
            this.m_columnNode.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.m_columnNode.Width = 58;
            // 
            // m_columnName
            // 
            this.m_columnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.m_columnName.HeaderText = "Name";
            this.m_columnName.Name = "m_columnName";
            this.m_columnName.ReadOnly = true;
            this.m_columnName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.m_columnName.Width = 60;
            // 
            // m_columnType
            // 
            this.m_columnType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.m_columnType.HeaderText = "Type";
            this.m_columnType.Name = "m_columnType";
            this.m_columnType.ReadOnly = true;
            this.m_columnType.Width = 56;
            // 
            // m_columnColor
            // 
            this.m_columnColor.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.m_columnColor.HeaderText = "Color";
            this.m_columnColor.Name = "m_columnColor";
            this.m_columnColor.ReadOnly = true;
            this.m_columnColor.Width = 56;
            // 
            // m_columnSN
            // 
            this.m_columnSN.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.m_columnSN.HeaderText = "Serial Number";
            this.m_columnSN.Name = "m_columnSN";
            this.m_columnSN.ReadOnly = true;
            this.m_columnSN.Width = 98;
            // 
            // m_columnFirmwareVersion
            // 
            this.m_columnFirmwareVersion.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.m_columnFirmwareVersion.HeaderText = "Firmware Version";
            this.m_columnFirmwareVersion.Name = "m_columnFirmwareVersion";
            this.m_columnFirmwareVersion.ReadOnly = true;
            this.m_columnFirmwareVersion.Width = 112;
            // 
            // m_columnFirmwareBuildDate
            // 
            this.m_columnFirmwareBuildDate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.m_columnFirmwareBuildDate.HeaderText = "Firmware Build Date";
            this.m_columnFirmwareBuildDate.MinimumWidth = 130;
            this.m_columnFirmwareBuildDate.Name = "m_columnFirmwareBuildDate";
            this.m_columnFirmwareBuildDate.ReadOnly = true;
            // 
            // m_cameraListLabel
            // 
            this.m_cameraListLabel.AutoSize = true;
            this.m_cameraListLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_cameraListLabel.Location = new System.Drawing.Point(3, 33);
            this.m_cameraListLabel.Name = "m_cameraListLabel";
            this.m_cameraListLabel.Size = new System.Drawing.Size(73, 13);
            this.m_cameraListLabel.TabIndex = 3;
            this.m_cameraListLabel.Text = "Camera List";
            // 
            // m_companyInfoLabel
            // 
            this.m_companyInfoLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.m_companyInfoLabel.AutoSize = true;
            this.m_companyInfoLabel.Location = new System.Drawing.Point(356, 20);
            this.m_companyInfoLabel.Name = "m_companyInfoLabel";
            this.m_companyInfoLabel.Size = new System.Drawing.Size(179, 13);
            this.m_companyInfoLabel.TabIndex = 2;
            this.m_companyInfoLabel.Text = "Copyright VALVOBEX Integrated Imaging Solutions 2017";
            // 
            // m_refreshCameraListBtn
            // 
            this.m_refreshCameraListBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_refreshCameraListBtn.Location = new System.Drawing.Point(770, 3);
            this.m_refreshCameraListBtn.Margin = new System.Windows.Forms.Padding(3, 3, 20, 3);
            this.m_refreshCameraListBtn.Name = "m_refreshCameraListBtn";
            this.m_refreshCameraListBtn.Size = new System.Drawing.Size(96, 24);
            this.m_refreshCameraListBtn.TabIndex = 4;
            this.m_refreshCameraListBtn.Text = "Refresh";
            this.m_refreshCameraListBtn.UseVisualStyleBackColor = true;
            this.m_refreshCameraListBtn.Click += new System.EventHandler(this.OnRefreshCameraListClick);
            // 
            // m_progressLabel
            // 
            this.m_progressLabel.AutoSize = true;
            this.m_progressLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_progressLabel.Location = new System.Drawing.Point(3, 230);
            this.m_progressLabel.Name = "m_progressLabel";
            this.m_progressLabel.Size = new System.Drawing.Size(56, 13);
            this.m_progressLabel.TabIndex = 3;
            this.m_progressLabel.Text = "Progress";
            // 
            // m_progressLayoutPanel
            // 
            this.m_progressLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_progressLayoutPanel.AutoSize = true;
            this.m_progressLayoutPanel.ColumnCount = 2;
            this.m_progressLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_progressLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_progressLayoutPanel.Controls.Add(this.m_localProgressLabel, 0, 0);
            this.m_progressLayoutPanel.Controls.Add(this.m_globalProgressLabel, 0, 1);
            this.m_progressLayoutPanel.Controls.Add(this.m_currentOperationLabel, 0, 2);
            this.m_progressLayoutPanel.Controls.Add(this.m_currentOperationValue, 1, 2);
            this.m_progressLayoutPanel.Controls.Add(this.m_localProgressBar, 1, 0);
            this.m_progressLayoutPanel.Controls.Add(this.m_globalProgressBar, 1, 1);
            this.m_progressLayoutPanel.Location = new System.Drawing.Point(3, 246);
            this.m_progressLayoutPanel.Name = "m_progressLayoutPanel";
            this.m_progressLayoutPanel.RowCount = 3;
            this.m_progressLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.m_progressLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.m_progressLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.m_progressLayoutPanel.Size = new System.Drawing.Size(809, 72);
            this.m_progressLayoutPanel.TabIndex = 5;
            // 
            // m_localProgressLabel
            // 
            this.m_localProgressLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_localProgressLabel.AutoSize = true;
            this.m_localProgressLabel.Location = new System.Drawing.Point(15, 5);
            this.m_localProgressLabel.Margin = new System.Windows.Forms.Padding(15, 0, 15, 0);
            this.m_localProgressLabel.Name = "m_localProgressLabel";
            this.m_localProgressLabel.Size = new System.Drawing.Size(80, 13);
            this.m_localProgressLabel.TabIndex = 0;
            this.m_localProgressLabel.Text = "Local Progress:";
            // 
            // m_globalProgressLabel
            // 
            this.m_globalProgressLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_globalProgressLabel.AutoSize = true;
            this.m_globalProgressLabel.Location = new System.Drawing.Point(15, 29);
            this.m_globalProgressLabel.Margin = new System.Windows.Forms.Padding(15, 0, 15, 0);
            this.m_globalProgressLabel.Name = "m_globalProgressLabel";
            this.m_globalProgressLabel.Size = new System.Drawing.Size(84, 13);
            this.m_globalProgressLabel.TabIndex = 0;
            this.m_globalProgressLabel.Text = "Global Progress:";
            // 
            // m_currentOperationLabel
            // 
            this.m_currentOperationLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_currentOperationLabel.AutoSize = true;
            this.m_currentOperationLabel.Location = new System.Drawing.Point(15, 53);
            this.m_currentOperationLabel.Margin = new System.Windows.Forms.Padding(15, 0, 15, 0);
            this.m_currentOperationLabel.Name = "m_currentOperationLabel";
            this.m_currentOperationLabel.Size = new System.Drawing.Size(93, 13);
            this.m_currentOperationLabel.TabIndex = 0;
            this.m_currentOperationLabel.Text = "Current Operation:";
            // 
            // m_currentOperationValue
            // 
            this.m_currentOperationValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_currentOperationValue.AutoSize = true;
            this.m_currentOperationValue.Location = new System.Drawing.Point(126, 53);
            this.m_currentOperationValue.Name = "m_currentOperationValue";
            this.m_currentOperationValue.Size = new System.Drawing.Size(27, 13);
            this.m_currentOperationValue.TabIndex = 0;
            this.m_currentOperationValue.Text = "N/A";
            // 
            // m_localProgressBar
            // 
            this.m_localProgressBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_localProgressBar.Location = new System.Drawing.Point(126, 3);
            this.m_localProgressBar.Name = "m_localProgressBar";
            this.m_localProgressBar.Size = new System.Drawing.Size(680, 18);
            this.m_localProgressBar.TabIndex = 1;
            // 
            // m_globalProgressBar
            // 
            this.m_globalProgressBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_globalProgressBar.Location = new System.Drawing.Point(126, 27);
            this.m_globalProgressBar.Name = "m_globalProgressBar";
            this.m_globalProgressBar.Size = new System.Drawing.Size(680, 18);
            this.m_globalProgressBar.TabIndex = 1;
            // 
            // m_operationsLayoutPanel
            // 
            this.m_operationsLayoutPanel.ColumnCount = 7;
            this.m_operationsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_operationsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_operationsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_operationsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_operationsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_operationsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_operationsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_operationsLayoutPanel.Controls.Add(this.m_MOComboBox, 0, 0);
            this.m_operationsLayoutPanel.Controls.Add(this.m_ladybug2HeadCheckBox, 2, 0);
            this.m_operationsLayoutPanel.Controls.Add(this.m_clearMemoryChannelsCheckBox, 4, 0);
            this.m_operationsLayoutPanel.Controls.Add(this.m_encryptFileButton, 6, 1);
            this.m_operationsLayoutPanel.Controls.Add(this.m_textOptionsLabel, 2, 1);
            this.m_operationsLayoutPanel.Controls.Add(this.m_textOptionsValue, 3, 1);
            this.m_operationsLayoutPanel.Controls.Add(this.m_partComboBox, 0, 1);
            this.m_operationsLayoutPanel.Location = new System.Drawing.Point(3, 388);
            this.m_operationsLayoutPanel.Name = "m_operationsLayoutPanel";
            this.m_operationsLayoutPanel.RowCount = 2;
            this.m_operationsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.m_operationsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.m_operationsLayoutPanel.Size = new System.Drawing.Size(886, 67);
            this.m_operationsLayoutPanel.TabIndex = 6;
            // 
            // m_MOComboBox
            // 
            this.m_MOComboBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_operationsLayoutPanel.SetColumnSpan(this.m_MOComboBox, 2);
            this.m_MOComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_MOComboBox.FormattingEnabled = true;
            this.m_MOComboBox.Location = new System.Drawing.Point(15, 6);
            this.m_MOComboBox.Margin = new System.Windows.Forms.Padding(15, 3, 15, 3);
            this.m_MOComboBox.Name = "m_MOComboBox";
            this.m_MOComboBox.Size = new System.Drawing.Size(220, 21);
            this.m_MOComboBox.TabIndex = 3;
            // 
            // m_ladybug2HeadCheckBox
            // 
            this.m_ladybug2HeadCheckBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_ladybug2HeadCheckBox.AutoSize = true;
            this.m_operationsLayoutPanel.SetColumnSpan(this.m_ladybug2HeadCheckBox, 2);
            this.m_ladybug2HeadCheckBox.Location = new System.Drawing.Point(270, 8);
            this.m_ladybug2HeadCheckBox.Margin = new System.Windows.Forms.Padding(20, 3, 15, 3);
            this.m_ladybug2HeadCheckBox.Name = "m_ladybug2HeadCheckBox";
            this.m_ladybug2HeadCheckBox.Size = new System.Drawing.Size(102, 17);
            this.m_ladybug2HeadCheckBox.TabIndex = 4;
            this.m_ladybug2HeadCheckBox.Text = "Ladybug2 Head";
            this.m_ladybug2HeadCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_clearMemoryChannelsCheckBox
            // 
            this.m_clearMemoryChannelsCheckBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_clearMemoryChannelsCheckBox.AutoSize = true;
            this.m_operationsLayoutPanel.SetColumnSpan(this.m_clearMemoryChannelsCheckBox, 2);
            this.m_clearMemoryChannelsCheckBox.Location = new System.Drawing.Point(481, 8);
            this.m_clearMemoryChannelsCheckBox.Name = "m_clearMemoryChannelsCheckBox";
            this.m_clearMemoryChannelsCheckBox.Size = new System.Drawing.Size(137, 17);
            this.m_clearMemoryChannelsCheckBox.TabIndex = 4;
            this.m_clearMemoryChannelsCheckBox.Text = "Clear Memory Channels";
            this.m_clearMemoryChannelsCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_encryptFileButton
            // 
            this.m_encryptFileButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.m_encryptFileButton.Location = new System.Drawing.Point(775, 38);
            this.m_encryptFileButton.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.m_encryptFileButton.Name = "m_encryptFileButton";
            this.m_encryptFileButton.Size = new System.Drawing.Size(96, 24);
            this.m_encryptFileButton.TabIndex = 2;
            this.m_encryptFileButton.Text = "Encrypt File";
            this.m_encryptFileButton.UseVisualStyleBackColor = true;
            this.m_encryptFileButton.Click += new System.EventHandler(this.OnEncryptFileButtonClick);
            // 
            // m_textOptionsLabel
            // 
            this.m_textOptionsLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.m_textOptionsLabel.AutoSize = true;
            this.m_textOptionsLabel.Location = new System.Drawing.Point(265, 43);
            this.m_textOptionsLabel.Margin = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.m_textOptionsLabel.Name = "m_textOptionsLabel";
            this.m_textOptionsLabel.Size = new System.Drawing.Size(70, 13);
            this.m_textOptionsLabel.TabIndex = 0;
            this.m_textOptionsLabel.Text = "Text Options:";
            // 
            // m_textOptionsValue
            // 
            this.m_textOptionsValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_operationsLayoutPanel.SetColumnSpan(this.m_textOptionsValue, 3);
            this.m_textOptionsValue.Location = new System.Drawing.Point(338, 40);
            this.m_textOptionsValue.Name = "m_textOptionsValue";
            this.m_textOptionsValue.Size = new System.Drawing.Size(372, 20);
            this.m_textOptionsValue.TabIndex = 1;
            // 
            // m_partComboBox
            // 
            this.m_partComboBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_operationsLayoutPanel.SetColumnSpan(this.m_partComboBox, 2);
            this.m_partComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_partComboBox.FormattingEnabled = true;
            this.m_partComboBox.Location = new System.Drawing.Point(15, 39);
            this.m_partComboBox.Margin = new System.Windows.Forms.Padding(15, 3, 15, 3);
            this.m_partComboBox.Name = "m_partComboBox";
            this.m_partComboBox.Size = new System.Drawing.Size(220, 21);
            this.m_partComboBox.TabIndex = 3;
            // 
            // m_logLabel
            // 
            this.m_logLabel.AutoSize = true;
            this.m_logLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_logLabel.Location = new System.Drawing.Point(3, 458);
            this.m_logLabel.Name = "m_logLabel";
            this.m_logLabel.Size = new System.Drawing.Size(28, 13);
            this.m_logLabel.TabIndex = 3;
            this.m_logLabel.Text = "Log";
            // 
            // m_logTextBox
            // 
            this.m_logTextBox.BackColor = System.Drawing.Color.White;
            this.m_logTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_logTextBox.Location = new System.Drawing.Point(15, 474);
            this.m_logTextBox.Margin = new System.Windows.Forms.Padding(15, 3, 15, 3);
            this.m_logTextBox.Multiline = true;
            this.m_logTextBox.Name = "m_logTextBox";
            this.m_logTextBox.ReadOnly = true;
            this.m_logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_logTextBox.Size = new System.Drawing.Size(862, 191);
            this.m_logTextBox.TabIndex = 7;
            // 
            // m_footLayoutPanel
            // 
            this.m_footLayoutPanel.ColumnCount = 3;
            this.m_footLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_footLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_footLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_footLayoutPanel.Controls.Add(this.m_downloadLinkLabel, 0, 0);
            this.m_footLayoutPanel.Controls.Add(this.m_quitButton, 2, 0);
            this.m_footLayoutPanel.Controls.Add(this.m_downloadLink, 1, 0);
            this.m_footLayoutPanel.Location = new System.Drawing.Point(15, 671);
            this.m_footLayoutPanel.Margin = new System.Windows.Forms.Padding(15, 3, 15, 3);
            this.m_footLayoutPanel.Name = "m_footLayoutPanel";
            this.m_footLayoutPanel.RowCount = 1;
            this.m_footLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_footLayoutPanel.Size = new System.Drawing.Size(862, 27);
            this.m_footLayoutPanel.TabIndex = 8;
            // 
            // m_downloadLinkLabel
            // 
            this.m_downloadLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_downloadLinkLabel.AutoSize = true;
            this.m_downloadLinkLabel.Location = new System.Drawing.Point(15, 7);
            this.m_downloadLinkLabel.Margin = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.m_downloadLinkLabel.Name = "m_downloadLinkLabel";
            this.m_downloadLinkLabel.Size = new System.Drawing.Size(151, 13);
            this.m_downloadLinkLabel.TabIndex = 0;
            this.m_downloadLinkLabel.Text = "Download latest firmware from:";
            // 
            // m_quitButton
            // 
            this.m_quitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_quitButton.Location = new System.Drawing.Point(763, 3);
            this.m_quitButton.Name = "m_quitButton";
            this.m_quitButton.Size = new System.Drawing.Size(96, 21);
            this.m_quitButton.TabIndex = 0;
            this.m_quitButton.Text = "Quit";
            this.m_quitButton.UseVisualStyleBackColor = true;
            this.m_quitButton.Click += new System.EventHandler(this.OnQuitButtonClick);
            // 
            // m_downloadLink
            // 
            this.m_downloadLink.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_downloadLink.AutoSize = true;
            this.m_downloadLink.Location = new System.Drawing.Point(169, 7);
            this.m_downloadLink.Name = "m_downloadLink";
            this.m_downloadLink.Size = new System.Drawing.Size(263, 13);
            this.m_downloadLink.TabIndex = 1;
            this.m_downloadLink.TabStop = true;
            this.m_downloadLink.Tag = "www.camera-vendor.example/support/downloads/index.asp";
            this.m_downloadLink.Text = "http://www.camera-vendor.example/support/downloads/index.asp";
            this.m_downloadLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnDownloadLinkClicked);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.m_updateFirmwareButton, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_openFileButton, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_firmwareUpdateFileValue, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_firmwareUpdateFileLabel, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 347);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(886, 35);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // m_updateFirmwareButton
            // 
            this.m_updateFirmwareButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.m_updateFirmwareButton.Enabled = false;
            this.m_updateFirmwareButton.Location = new System.Drawing.Point(775, 5);
            this.m_updateFirmwareButton.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.m_updateFirmwareButton.Name = "m_updateFirmwareButton";
            this.m_updateFirmwareButton.Size = new System.Drawing.Size(96, 24);
            this.m_updateFirmwareButton.TabIndex = 2;
            this.m_updateFirmwareButton.Text = "Update";
            this.m_updateFirmwareButton.UseVisualStyleBackColor = true;
            this.m_updateFirmwareButton.Click += new System.EventHandler(this.OnUpdateFirmwareButtonClick);
            // 
            // m_openFileButton
            // 
            this.m_openFileButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_openFileButton.Location = new System.Drawing.Point(654, 5);
            this.m_openFileButton.Name = "m_openFileButton";
            this.m_openFileButton.Size = new System.Drawing.Size(96, 24);
            this.m_openFileButton.TabIndex = 2;
            this.m_openFileButton.Text = "Open";
            this.m_openFileButton.UseVisualStyleBackColor = true;
            this.m_openFileButton.Click += new System.EventHandler(this.OnOpenFileButtonClick);
            // 
            // m_firmwareUpdateFileValue
            // 
            this.m_firmwareUpdateFileValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_firmwareUpdateFileValue.Location = new System.Drawing.Point(127, 7);
            this.m_firmwareUpdateFileValue.Name = "m_firmwareUpdateFileValue";
            this.m_firmwareUpdateFileValue.Size = new System.Drawing.Size(521, 20);
            this.m_firmwareUpdateFileValue.TabIndex = 1;
            this.m_firmwareUpdateFileValue.TextChanged += new System.EventHandler(this.m_firmwareUpdateFileValue_TextChanged);
            // 
            // m_firmwareUpdateFileLabel
            // 
            this.m_firmwareUpdateFileLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_firmwareUpdateFileLabel.AutoSize = true;
            this.m_firmwareUpdateFileLabel.Location = new System.Drawing.Point(15, 11);
            this.m_firmwareUpdateFileLabel.Margin = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.m_firmwareUpdateFileLabel.Name = "m_firmwareUpdateFileLabel";
            this.m_firmwareUpdateFileLabel.Size = new System.Drawing.Size(109, 13);
            this.m_firmwareUpdateFileLabel.TabIndex = 0;
            this.m_firmwareUpdateFileLabel.Text = "Firmware Update File:";
            // 
            // m_operationLabel
            // 
            this.m_operationLabel.AutoSize = true;
            this.m_operationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_operationLabel.Location = new System.Drawing.Point(3, 331);
            this.m_operationLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.m_operationLabel.Name = "m_operationLabel";
            this.m_operationLabel.Size = new System.Drawing.Size(62, 13);
            this.m_operationLabel.TabIndex = 3;
            this.m_operationLabel.Text = "Operation";
            // 
            // m_openFirmwareFileDialog
            // 
            this.m_openFirmwareFileDialog.Filter = "Firmware files (*.ez2,*.zim)|*.ez2;*.zim|Calibration Files (*.cal)|*.cal|All Files(*.*)|*.*";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.m_forceIP, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.m_refreshCameraListBtn, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 194);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(886, 33);
            this.tableLayoutPanel2.TabIndex = 10;
            // 
            // m_forceIP
            // 
            this.m_forceIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_forceIP.Location = new System.Drawing.Point(295, 3);
            this.m_forceIP.Margin = new System.Windows.Forms.Padding(3, 3, 20, 3);
            this.m_forceIP.Name = "m_forceIP";
            this.m_forceIP.Size = new System.Drawing.Size(128, 24);
            this.m_forceIP.TabIndex = 5;
            this.m_forceIP.Text = "Force IP to Camera";
            this.m_forceIP.UseVisualStyleBackColor = true;
            this.m_forceIP.Click += new System.EventHandler(this.OnForceIPClick);
            // 
            // UpdatorWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(892, 701);
            this.Controls.Add(this.m_windowLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "UpdatorWindow";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "VALVOBEX Integrated Imaging Solution Firmware Updator 3";
            this.Load += new System.EventHandler(this.UpdatorWindowLoad);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdatorWindowClosing);
            this.m_windowLayoutPanel.ResumeLayout(false);
            this.m_windowLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_cameraListDataGrid)).EndInit();
            this.m_progressLayoutPanel.ResumeLayout(false);
            this.m_progressLayoutPanel.PerformLayout();
            this.m_operationsLayoutPanel.ResumeLayout(false);
            this.m_operationsLayoutPanel.PerformLayout();
            this.m_footLayoutPanel.ResumeLayout(false);
            this.m_footLayoutPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        //////////////////////////////////////////////////////////////////////
        // Error Message Helpers
        //////////////////////////////////////////////////////////////////////

        static private void ShowErrorMessageDialog(string customMessage, Exception ex)
        {
            // Example: "Error rescanning bus." combined with an exception message "Timeout" shows
            // both texts on separate lines.
            string message = customMessage + Environment.NewLine + ex.Message;

            ShowErrorMessageDialog(message);
        }


        // Show the error message with default title.
        static private void ShowErrorMessageDialog(string message)
        {
            // Blocks the calling thread until the user dismisses the box. Some callers run on
            // update threads rather than the UI thread.
            MessageBox.Show(
                message, "VALVOBEX Integrated Imaging Solutions Updator 3 Error",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #region Window Control Events

        /// <summary>
        /// Runs once when the form first loads. The semaphore and camera list are created after
        /// initialization, so neither exists while the loading window is showing.
        /// </summary>
        private void UpdatorWindowLoad(object sender, System.EventArgs e)
        {
            // The loading window must exist first, because every initialization step reports
            // progress through it.
            InitializeLoadingWindow();
            InitializeUpdatorData();

            // Dropping TopMost after hiding keeps it from covering other windows if it is shown
            // again.
            m_loadingWindow.Hide();
            m_loadingWindow.TopMost = false;

            // The handler is attached once here, and every later batch reuses it.
            m_finishedUpdatingMultipleCameras += new EventHandler(OnMultipleCameraUpdateFinished);

            // With a count of 0, update threads block until OnUpdateFirmwareButtonClick releases
            // the first slot.
            m_mySemaphore = new Semaphore(0, 1);
            m_camerasToUpdate = 0;

            this.m_selectedCameras = new List<string>();

            // Processes pending window messages so the hidden loading window and the freshly built
            // grid are repainted before Load returns.
            Application.DoEvents();
        }

        /// <summary>
        /// Shows the splash window above everything and forces an immediate paint, because the UI
        /// thread stays busy with initialization and would not otherwise repaint it.
        /// </summary>
        private void InitializeLoadingWindow()
        {
            m_loadingWindow = new LoadingWindow();
            m_loadingWindow.TopMost = true;
            m_loadingWindow.Show();
            m_loadingWindow.Refresh();
        }

        /// <summary>
        /// Initializes in a fixed order: bus manager, event manager, combo boxes, camera list.
        /// PopulateCameraList needs both managers. If either manager fails with a caught exception,
        /// the method returns early with m_initialized false.
        /// </summary>
        private void InitializeUpdatorData()
        {
            m_textOptionsLabel.Visible = false;
            m_textOptionsValue.Visible = false;
            m_encryptFileButton.Visible = false;

            // Only missing-library exceptions are caught here. Other exceptions from
            // InitializeBusManager propagate out of the Load handler.
            try
            {
                InitializeBusManager();
            }

            catch (DllNotFoundException dllException)
            {
                ShowErrorMessageDialog("Initialize Bus Manager failed.", dllException);
                // Close if buses are not here as vital functionality starts with GetNumOfCameras();
                this.Shown += new System.EventHandler(this.UpdatorWindowFirstUpdate);
                m_initialized = false;
                return;
            }
            catch (FileNotFoundException fileException)
            {
                ShowErrorMessageDialog("Initialize Bus Manager failed.", fileException);
                // Close if buses are not here as vital functionality starts with GetNumOfCameras();
                Shown += new EventHandler(this.UpdatorWindowFirstUpdate);
                m_initialized = false;
                return;
            }

            // Only DllNotFoundException is handled for the event manager; a FileNotFoundException
            // here propagates.
            try
            {
                InitializeEventManager();
            }
            catch (DllNotFoundException dllException)
            {
                ShowErrorMessageDialog("Initialize Event Manager failed. Updator library file not found.", dllException);
                // Close the program as we don't have the DLL then!
                this.Shown += new EventHandler(this.UpdatorWindowFirstUpdate);
                m_initialized = false;
                return;
            }


            // Both combo boxes are hidden before the grid is filled.
            InitializeModelAndPartComboBox();

            PopulateCameraList();

            m_loadingWindow.SetProgressBar(99, "Updator is ready...");

            // Set only after PopulateCameraList, so updateLD2HeadControl ignores the selection
            // changes raised while the initial rows are added.
            m_initialized = true;

            // After init....
            updateLD2HeadControl();
        }


        /// <summary>
        /// Creates the bus manager and subscribes OnBusReset to bus reset notifications. A failed
        /// registration is reported, but startup continues without the callback, and
        /// m_busResetHandle keeps its default zero value.
        /// </summary>
        private void InitializeBusManager()
        {
            m_loadingWindow.SetProgressBar(5, "Initializing Bus Manager...");

            m_busMgr = new ManagedBusManager();

            m_loadingWindow.SetProgressBar(20, "Registering Bus Callback...");

            try
            {
                // The returned handle is kept so the same registration can be removed when the
                // window closes.
                m_busResetHandle = m_busMgr.RegisterCallback(
                    new EnumCallback(this.OnBusReset),
                    ManagedCallbackType.BusReset,
                    IntPtr.Zero);
            }
            catch (FC2Exception ex)
            {
                ShowErrorMessageDialog("Error registering callback.", ex);
            }
        }


        /// <summary>
        /// Creates the event manager, attaches the log and progress handlers, and then initializes
        /// the library.
        /// </summary>
        private void InitializeEventManager()
        {
            m_loadingWindow.SetProgressBar(25, "Initializing Event Manager...");

            m_eventMgr = new UpdatorEventsManager();

            // Handlers are attached before InitialLibrary, so any message or progress it raises
            // during initialization reaches the log and progress bars.
            m_eventMgr.ReceiveUpdatorMessage += new UpdatorMessageEventHandler(OnReceiveUpdatorMessage);
            m_eventMgr.ProgressChanged += new UpdatorProgressEventHandler(OnProgressChanged);

            m_loadingWindow.SetProgressBar(30, "Initializing updator library...");

            m_eventMgr.InitialLibrary();
        }


        /// <summary>
        /// Attached to Shown only on a failed initialization path. Closing then ends the
        /// application once the window has appeared.
        /// </summary>
        private void UpdatorWindowFirstUpdate(object sender, System.EventArgs e)
        {
            if (false == m_initialized)
            {
                Close();
            }
        }

        /// <summary>
        /// Called by the event manager, possibly from a non-UI thread, while an update runs. A call
        /// from another thread is re-sent synchronously to the UI thread.
        /// </summary>
        private void OnProgressChanged(
    string action,
    int globalPercent,
    int currentPercent)
        {
            if (this.InvokeRequired)
            {
                Invoke(new OnProgressChangedCallback(OnProgressChanged), new object[] { action, globalPercent, currentPercent });
            }
            else
            {
                // The action "restart" gets its own wording; any other action is shown as "Action:
                // <action>."
                if (action.Equals("restart"))
                {
                    m_currentOperationValue.Text = "Action: restarting... please wait...";
                }
                else
                {
                    m_currentOperationValue.Text = string.Format("Action: {0}.", action);
                }

                // With the default 0 to 100 range, a percentage outside that range makes
                // ProgressBar.Value throw ArgumentOutOfRangeException.
                m_globalProgressBar.Value = globalPercent;
                m_localProgressBar.Value = currentPercent;

                // Forces the label to repaint at once instead of waiting for the message loop.
                m_currentOperationValue.Refresh();
            }
        }


        /// <summary>
        /// Used both as the library's log handler and directly by this form. Messages from any
        /// thread are appended, each followed by a line break, on the UI thread.
        /// </summary>
        private void OnReceiveUpdatorMessage(string message)
        {
            if (m_logTextBox.InvokeRequired)
            {
                Invoke(new LogMessageCallback(OnReceiveUpdatorMessage), new object[] { message });
            }
            else
                m_logTextBox.AppendText(message + Environment.NewLine);
        }

        #region dataGrid

        /// <summary>
        /// Disables the list controls and asks the bus manager to rescan. On success the controls
        /// stay disabled here; OnBusReset is the path that re-enables them and rebuilds the list.
        /// </summary>
        private void OnRefreshCameraListClick(object sender, System.EventArgs e)
        {
            DisableCamListControls();
            try
            {
                m_busMgr.RescanBus();
                // Blocks the UI thread for one second after the rescan request.
                System.Threading.Thread.Sleep(1000);
            }
            catch (FC2Exception ex)
            {
                ShowErrorMessageDialog("Error rescanning bus.", ex);
                // On failure no bus reset path re-enables the controls, so this method does it.
                EnableCamListControls();
            }
        }

        /// <summary>
        /// Forces IP addresses for the current row's serial number, then rescans the bus. Each
        /// failure re-enables the controls. After the first failure the method returns without
        /// rescanning.
        /// </summary>
        private void OnForceIPClick(object sender, System.EventArgs e)
        {
            DisableCamListControls();
            try
            {
                // get serial number
                UInt32 camSerialNumber = System.Convert.ToUInt32(m_cameraListDataGrid.CurrentRow.Cells[4].Value.ToString());
                // Column 4 holds the serial number. A non-numeric or empty cell throws, and the
                // general catch below reports it and re-enables the controls.
                ManagedBusManager.ForceAllIPAddressesAutomatically(camSerialNumber);

            }
            catch (FC2Exception ex)
            {
                ShowErrorMessageDialog("Error forcing IP address.", ex);
                EnableCamListControls();
                return;
            }
            catch (Exception ex)
            {
                ShowErrorMessageDialog("Error forcing IP address.", ex);
                EnableCamListControls();
                return;
            }

            // A successful rescan leaves the controls disabled, the same as in
            // OnRefreshCameraListClick.
            try
            {
                m_busMgr.RescanBus();
                System.Threading.Thread.Sleep(1000);
            }
            catch (FC2Exception ex)
            {
                ShowErrorMessageDialog("Error rescanning bus.", ex);
                EnableCamListControls();
            }
        }

        /// <summary>
        /// Rebuilds the grid from three sources. First come connected bus cameras as white rows.
        /// Next are discovered GigE cameras that could not be matched to a connected one, as gray
        /// rows. Last are Camera Link cameras. All rows are built in a list before the grid is
        /// cleared. Called from other threads, it re-runs synchronously on the UI thread.
        /// </summary>
        private void PopulateCameraList()
        {
            if (m_cameraListDataGrid.InvokeRequired)
            {
                Invoke(new PopulateCameraCallback(PopulateCameraList));
            }
            else
            {
                // While this flag is true, updateLD2HeadControl disables the Ladybug2 checkbox.
                // The selection changes caused by clearing and adding rows would otherwise
                // evaluate it against a half-built grid. Note that the early return for an empty
                // bus leaves the flag set.
                m_populatingCameras = true;
                // The same 40 percent step is reported on every call. After the first call the
                // loading window is hidden, so the update is not visible.
                m_loadingWindow.SetProgressBar(40, "Populating Camera List...");

                UInt32 numFlycaptureCameras = 0;
                UInt32 numCLCameras = 0;
                CameraInfo[] gigeCamList = new CameraInfo[1];
                try
                {
                    numFlycaptureCameras = m_busMgr.GetNumOfCameras();
                    gigeCamList = ManagedBusManager.DiscoverGigECameras();
                    numCLCameras = (UInt32)m_eventMgr.GetNumOfCameraLinkCameras();
                }
                catch (FC2Exception ex)
                {
                    ShowErrorMessageDialog("Error getting number of cameras.", ex);
                    m_populatingCameras = false;
                    return;
                }

                // Example: 0 bus cameras, 0 Camera Link cameras and an empty discovery array give
                // 0, so the grid is emptied and labelled as having no cameras.
                if (numFlycaptureCameras + numCLCameras + gigeCamList.Length == 0)
                {
                    m_cameraListLabel.Text = String.Format("Camera List (No cameras detected)");
                    m_cameraListDataGrid.Rows.Clear();
                    return;
                }

                // Starts as every discovered GigE camera. The connected-camera loop removes each
                // one it matches, so what remains can be discovered but not connected.
                List<CameraInfo> discoveredGigENotConnectedList = new List<CameraInfo>(gigeCamList);

                // Create a list to hold adjusted data
                List<DataGridViewRow> rowList = new List<DataGridViewRow>();

                // Enumerate through all the cameras to get camera info
                for (uint i = 0; i < numFlycaptureCameras; i++)
                {
                    try
                    {
                        // A failure anywhere for one camera, from lookup to connect, is caught by
                        // the FC2Exception handler below. A dialog is shown for that camera and
                        // the loop moves to the next index.
                        ManagedPGRGuid guid = m_busMgr.GetCameraFromIndex(i);

                        InterfaceType interfaceType = m_busMgr.GetInterfaceTypeFromGuid(guid);

                        // The using block disposes the camera object even when continue leaves the
                        // row-building catch early.
                        using (ManagedCamera cam = new ManagedCamera())
                        {
                            cam.Connect(guid);

                            // Retrieve camera info
                            CameraInfo camInfo = cam.GetCameraInfo();

                            // Walks backwards so RemoveAt does not shift entries that are still to
                            // be checked. A match on either MAC address or serial number removes
                            // the entry. Example: if two cameras are discovered and one shares a
                            // serial with this connected camera, one gray row remains.
                            for (int j = discoveredGigENotConnectedList.Count - 1; j >= 0; j--)
                            {
                                if (discoveredGigENotConnectedList[j].macAddress.Equals(camInfo.macAddress) ||
                                    discoveredGigENotConnectedList[j].serialNumber.Equals(camInfo.serialNumber)
                                    )
                                {
                                    discoveredGigENotConnectedList.RemoveAt(j);
                                }
                            }


                            try
                            {
                                // Create the new row
                                DataGridViewRow rowTemp = new DataGridViewRow();

                                // Create the cell array
                                DataGridViewTextBoxCell[] cellArray = new DataGridViewTextBoxCell[7];

                                // White marks a connected camera; unconnected GigE rows below use
                                // light gray.
                                rowTemp.DefaultCellStyle.BackColor = Color.White;
                                for (int j = 0; j < cellArray.Length; j++)
                                {
                                    cellArray[j] = new DataGridViewTextBoxCell();
                                }

                                // Enumerate all the info names and info
                                cellArray[0].Value = camInfo.nodeNumber.ToString();
                                cellArray[1].Value = camInfo.modelName;
                                // Cell 2 is the interface text that the GigE checks for force IP
                                // compare against.
                                cellArray[2].Value = InterfaceTranslator.GetInterfaceString(interfaceType);
                                if (camInfo.isColorCamera)
                                {
                                    cellArray[3].Value = "Color";
                                }
                                else
                                {
                                    cellArray[3].Value = "Black and White";
                                }
                                // Cell 4 holds the serial as text. ForceIP, the update dataset and
                                // ReselectCameras all read it back from there.
                                cellArray[4].Value = camInfo.serialNumber.ToString();
                                cellArray[5].Value = camInfo.firmwareVersion;
                                cellArray[6].Value = camInfo.firmwareBuildTime;

                                // Add it to the bundle
                                rowTemp.Cells.AddRange(cellArray);

                                // And adjust the rows
                                rowList.Add(rowTemp);
                            }
                            catch (System.InvalidOperationException)
                            {
                                // just swallow. hacky fix for an UI issue.
                                continue;
                            }
                            catch (System.ArgumentNullException)
                            {
                                // just swallow. hacky fix for an UI issue.
                                continue;
                            }


                            // Disconnect
                            if (cam.IsConnected())
                            {
                                // Skipped when the row-building catch continues; cam is still
                                // disposed by the using block.
                                cam.Disconnect();
                            }
                        }
                    }
                    catch (FC2Exception ex)
                    {
                        ShowErrorMessageDialog("Error populating camera.", ex);
                    }
                }

                // Every entry left here could not be matched to a connected camera, so its version
                // and color are unknown. The build-date column carries the ForceIP instruction
                // instead.
                foreach (CameraInfo gigeCamInfo in discoveredGigENotConnectedList)
                {
                    try
                    {
                        // Create the new row
                        DataGridViewRow rowTemp = new DataGridViewRow();

                        rowTemp.DefaultCellStyle.BackColor = Color.LightGray;
                        // Create the cell array
                        DataGridViewTextBoxCell[] cellArray = new DataGridViewTextBoxCell[7];
                        for (int j = 0; j < cellArray.Length; j++)
                        {
                            cellArray[j] = new DataGridViewTextBoxCell();
                        }

                        // Enumerate all the info names and info
                        cellArray[0].Value = gigeCamInfo.nodeNumber.ToString();
                        // A discovered name containing the text "PGR GigE Monitor" is replaced
                        // with a communication error notice.
                        if (!gigeCamInfo.modelName.Contains("PGR GigE Monitor"))
                        {
                            cellArray[1].Value = gigeCamInfo.modelName;

                        }
                        else
                        {
                            cellArray[1].Value = "Comm. error. Please try updating";
                        }

                        cellArray[2].Value = "GigE";
                        cellArray[3].Value = "N/A";
                        cellArray[4].Value = gigeCamInfo.serialNumber.ToString();
                        cellArray[5].Value = "N/A";
                        cellArray[6].Value = "ForceIP required before updating is possible";

                        // Add it to the bundle
                        rowTemp.Cells.AddRange(cellArray);

                        // And adjust the rows
                        rowList.Add(rowTemp);
                    }
                    catch (System.InvalidOperationException)
                    {
                        // just swallow. hacky fix for an UI issue.
                    }
                    catch (System.ArgumentNullException)
                    {
                        // just swallow. hacky fix for an UI issue.
                    }


                }

                m_loadingWindow.SetProgressBar(40, "Searching CameraLink Cameras...");

                // Camera Link cameras come from the event manager, not the bus manager. Each uses
                // its loop index as the node value.
                for (uint i = 0; i < numCLCameras; i++)
                {
                    try
                    {
                        uint serial = m_eventMgr.GetCameraLinkCameraSerial(i);
                        string firmwareVersion = m_eventMgr.GetCameraLinkFirmwareVersion(i);
                        string firmwareBuildTime = m_eventMgr.GetCameraLinkFirmwareBuildTime(i);

                        UpdatorEventsManager.CameraLinkModel model = m_eventMgr.GetCameraLinkCameraModel(i);

                        try
                        {
                            // Create the new row
                            DataGridViewRow rowTemp = new DataGridViewRow();

                            // Create the cell array
                            DataGridViewTextBoxCell[] cellArray = new DataGridViewTextBoxCell[7];
                            for (int j = 0; j < cellArray.Length; j++)
                            {
                                cellArray[j] = new DataGridViewTextBoxCell();
                            }

                            // Enumerate all the info names and info
                            cellArray[0].Value = i.ToString();
                            // Only GZL_CL_22C5 gets its own label. Every other model value is
                            // shown as GZL-CL-41C6.
                            cellArray[1].Value = String.Format("Gazelle {0}", model == UpdatorEventsManager.CameraLinkModel.GZL_CL_22C5 ? "GZL-CL-22C5" : "GZL-CL-41C6");
                            cellArray[2].Value = "CameraLink";
                            // The color column is fixed text for every Camera Link row.
                            cellArray[3].Value = "Black and White";
                            cellArray[4].Value = serial.ToString();
                            cellArray[5].Value = firmwareVersion;
                            cellArray[6].Value = firmwareBuildTime;

                            // Add it to the bundle
                            rowTemp.Cells.AddRange(cellArray);

                            // And adjust the rows
                            rowList.Add(rowTemp);
                        }
                        catch (System.InvalidOperationException)
                        {
                            // just swallow. hacky fix for an UI issue.
                        }
                        catch (System.ArgumentNullException)
                        {
                            // just swallow. hacky fix for an UI issue.
                        }
                    }
                    catch (FC2Exception ex)
                    {
                        ShowErrorMessageDialog("Error populating camera.", ex);
                    }
                }

                // Cleared only after all rows are built, so the grid is empty only while the
                // prepared rows are added. Clearing and adding both raise SelectionChanged.
                m_cameraListDataGrid.Rows.Clear();

                // The label counts prepared rows, including any that then fail to be added below.
                m_cameraListLabel.Text = String.Format("Camera List ({0} cameras detected)", rowList.Count);

                for (int i = 0; i < rowList.Count; i++)
                {
                    try
                    {
                        m_cameraListDataGrid.Rows.Add(rowList[i]);
                    }
                    catch (System.InvalidOperationException)
                    {
                        // just swallow. hacky fix for an UI issue.
                    }
                    catch (System.ArgumentNullException)
                    {
                        // just swallow. hacky fix for an UI issue.
                    }
                    catch (System.ArgumentException)
                    {
                        // just swallow. hacky fix for an UI issue.
                    }

                }

                // Reached only on the full path, after every row has been added.
                m_populatingCameras = false;
            }
        }


        //
        // The current bus has been reset requiring the window to refresh the camera list. 
        //
        private void OnBusReset(IntPtr ptr,
            UInt32 serialNumber)
        {
            // Called by the bus manager's callback. The log call marshals itself to the UI thread,
            // and the time comes from the local clock.
            OnReceiveUpdatorMessage(String.Format("*** BUS RESET *** - {0}", DateTime.Now.ToString()));

            // While a batch of more than one camera is updating, the quit button is disabled, so
            // the rebuild is skipped. Rebuilding is then left to OnMultipleCameraUpdateFinished. A
            // single-camera update still rebuilds here.
            if (m_camerasToUpdate > 1 && m_quitButton.Enabled == false)
            {
                // still updating
                return;
            }
            else
            {
                PopulateCameraList();

                // The list controls are re-enabled only when no update is running. This is the
                // point where a refresh or force IP from the UI ends.
                if (m_quitButton.Enabled)
                {
                    EnableCamListControls();
                }
            }
        }

        /// <summary>
        /// Re-enables refresh and the grid, and enables force IP for a single GigE selection. Other
        /// selections leave force IP as it was.
        /// </summary>
        private void EnableCamListControls()
        {
            if (this.InvokeRequired)
            {
                Invoke(new EnableCamListButtonsDelegate(EnableCamListControls));
            }
            else
            {
                // allow force ip when only a single device has been selected
                if (m_cameraListDataGrid.SelectedRows.Count == 1 && "GigE".IndexOf(m_cameraListDataGrid.CurrentRow.Cells[2].Value.ToString(), 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    m_forceIP.Enabled = true;
                }

                m_refreshCameraListBtn.Enabled = true;

                m_cameraListDataGrid.Enabled = true;
                m_cameraListDataGrid.BackgroundColor = Color.White;
            }
        }


        private void EnableForceIPButton(Boolean isEnabled)
        {
            if (this.InvokeRequired)
            {
                Invoke(new EnableForceIPButtonCallback(EnableForceIPButton), new object[] { isEnabled });
            }
            else
            {
                m_forceIP.Enabled = isEnabled;
            }
        }


        /// <summary>
        /// Disables the list controls and greys the grid background while a rescan or force IP is
        /// in progress.
        /// </summary>
        private void DisableCamListControls()
        {
            if (this.InvokeRequired)
            {
                Invoke(new DisableCamListControlsCallback(DisableCamListControls));
            }
            else
            {
                m_forceIP.Enabled = false;
                m_refreshCameraListBtn.Enabled = false;

                m_cameraListDataGrid.Enabled = false;
                m_cameraListDataGrid.BackgroundColor = Color.Gray;
            }
        }


        #endregion

        /// <summary>
        /// Closing is refused while the quit button is disabled, which is the marker
        /// PutControlsInUpdatingState uses for a running update. Application.Exit from the quit
        /// button also passes through this handler.
        /// </summary>
        private void UpdatorWindowClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Prevent user from closing window before update has finished.
            if (!m_quitButton.Enabled)
            {
                e.Cancel = true;
                ShowErrorMessageDialog("Can not close window while updator is writing firmware.");
            }

            else
            {
                try
                {
                    // The callback is unregistered so bus resets after closing do not reach a
                    // disposed form. Without a bus manager none was registered.
                    if (m_busMgr != null)
                    {
                        m_busMgr.UnregisterCallback(m_busResetHandle);
                    }
                }
                catch (FC2Exception ex)
                {
                    ShowErrorMessageDialog("Error unregistering callback.", ex);
                }
            }
        }
        #endregion // Window Control Events

        #region Button Group Events
        /// <summary>
        /// Exits the whole application. Because FormClosing still runs, the unregister step in
        /// UpdatorWindowClosing happens.
        /// </summary>
        private void OnQuitButtonClick(object sender, System.EventArgs e)
        {
            Application.Exit();
        }

        private void OnDownloadLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            LinkLabel linkLabel = sender as LinkLabel;
            // The link's Tag holds the address without a scheme, and that Tag value, not the
            // displayed text, is what gets opened.
            ManagedUtilities.LaunchBrowser(linkLabel.Tag.ToString());
        }
        #endregion

        #region Update Firmware Controls
        /// <summary>
        /// Switches between the idle and updating layouts. Updating disables every list, file,
        /// option and quit control and enables the progress displays; idle reverses each one. The
        /// quit button's state doubles as the "update running" flag read by UpdatorWindowClosing
        /// and OnBusReset.
        /// </summary>
        private void PutControlsInUpdatingState(Boolean inUpdatingState)
        {
            if (InvokeRequired)
            {
                Invoke(new PutControlsInUpdatingStateCallback(PutControlsInUpdatingState), new object[] { inUpdatingState });
            }
            else
            {
                m_cameraListDataGrid.Enabled = !inUpdatingState;
                m_refreshCameraListBtn.Enabled = !inUpdatingState;
                m_forceIP.Enabled = !inUpdatingState;

                m_localProgressBar.Enabled = inUpdatingState;
                m_globalProgressBar.Enabled = inUpdatingState;
                m_currentOperationValue.Enabled = inUpdatingState;

                m_firmwareUpdateFileValue.Enabled = !inUpdatingState;
                m_openFileButton.Enabled = !inUpdatingState;
                m_updateFirmwareButton.Enabled = !inUpdatingState;
                m_MOComboBox.Enabled = !inUpdatingState;
                m_partComboBox.Enabled = !inUpdatingState;
                m_textOptionsValue.Enabled = !inUpdatingState;
                m_ladybug2HeadCheckBox.Enabled = !inUpdatingState;
                m_clearMemoryChannelsCheckBox.Enabled = !inUpdatingState;
                m_encryptFileButton.Enabled = !inUpdatingState;

                m_quitButton.Enabled = !inUpdatingState;
            }
        }

        /// <summary>
        /// Sets only the five buttons together. Unlike PutControlsInUpdatingState, it leaves the
        /// grid, options and progress controls alone.
        /// </summary>
        private void EnableAllButtons(Boolean isEnabled)
        {
            if (InvokeRequired)
            {
                Invoke(new EnableButtonsCallback(EnableAllButtons), new object[] { isEnabled });
            }
            else
            {
                m_refreshCameraListBtn.Enabled = isEnabled;
                m_quitButton.Enabled = isEnabled;
                m_openFileButton.Enabled = isEnabled;
                m_updateFirmwareButton.Enabled = isEnabled;
                m_encryptFileButton.Enabled = isEnabled;
            }
        }
        #endregion

        /// <summary>
        /// Starts a batch. The release below lets the first queued worker proceed. After
        /// confirmation, the selected rows are copied into datasets, and one background thread is
        /// started per camera once all paths check out.
        /// </summary>
        private void OnUpdateFirmwareButtonClick(object sender, System.EventArgs e)
        {
            // release the first blocker;
            try
            {
                // Moves the semaphore from 0 to 1 on the first click. When the count is already 1,
                // Release throws SemaphoreFullException, which is discarded.
                m_mySemaphore.Release();
            }
            catch
            {
                //swallow.
            }


            // The release above happens before this prompt. Answering No leaves the semaphore at
            // its new count.
            DialogResult result = MessageBox.Show(
                String.Format("WARNING. {0}Do not connect or disconnect ANY camera while updating firmware!!{0}Continue?", Environment.NewLine),
                "Update Firmware Notice",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            // Only Yes starts updates.
            if (result == DialogResult.Yes)
            {
                // Set reset no err flag
                m_noError = true;
                // set the devices to update to initial selected count.
                m_camerasToUpdate = m_cameraListDataGrid.SelectedRows.Count;
                // Cleared before the loop, so ReselectCameras sees only this batch's serials.
                m_selectedCameras.Clear();

                // Start update each firmware in a  thread.
                // the semaphore will block the thread and unblock the thread one by one.
                // thus enforcing only one update at a time.
                List<FirmwareUpdateDataSet> pendingUpdateFirmwareList = new List<FirmwareUpdateDataSet>();
                // Every dataset is checked before any thread starts. A missing or empty file path
                // for any camera shows an error and returns before a thread is created.
                for (int i = 0; i < m_cameraListDataGrid.SelectedRows.Count; i++)
                {
                    FirmwareUpdateDataSet tempDataSet = new FirmwareUpdateDataSet();
                    // Values are copied out of the grid now, so each worker uses the row as it was
                    // at click time even if the grid is rebuilt later.
                    tempDataSet.Index = m_cameraListDataGrid.SelectedRows[i].Index;
                    tempDataSet.FirmwarePath = m_firmwareUpdateFileValue.Text;
                    tempDataSet.SerialNumberString = m_cameraListDataGrid.SelectedRows[i].Cells[4].Value.ToString();
                    tempDataSet.NodeNumberString = m_cameraListDataGrid.SelectedRows[i].Cells[0].Value.ToString();
                    tempDataSet.PartNumberString = m_cameraListDataGrid.SelectedRows[i].Cells[1].Value.ToString();

                    // store the veriables for later use.
                    m_selectedCameras.Add(tempDataSet.SerialNumberString);
                    // Every camera in the batch shares the same path, so in practice the first
                    // camera's check decides.
                    if (tempDataSet.FirmwarePath.Length == 0 || File.Exists(tempDataSet.FirmwarePath) == false)
                    {
                        ShowErrorMessageDialog(
                            String.Format("{0} ({1}) {2} Error updating firmware.{2}Please select a firmware file", tempDataSet.PartNumberString,
                                    tempDataSet.SerialNumberString, Environment.NewLine));
                        return;
                    }
                    else
                    {
                        pendingUpdateFirmwareList.Add(tempDataSet);
                    }
                }

                // All threads start at once and block on the semaphore. The order in which they
                // are admitted is not fixed by this code.
                for (int i = 0; i < pendingUpdateFirmwareList.Count; ++i)
                {
                    Thread updateFirmwareThread = new Thread(StartUpdateFirmware);
                    // Background threads do not keep the process alive if the application exits.
                    updateFirmwareThread.IsBackground = true;
                    updateFirmwareThread.Start(pendingUpdateFirmwareList[i]);
                }
            }
        }

        /// <summary>
        /// Runs at the end of a batch from the worker thread, and re-enters synchronously on the UI
        /// thread. It shows a warning only when m_noError was cleared during the batch.
        /// </summary>
        private void ShowUpdateResult()
        {
            if (InvokeRequired)
            {
                Invoke(new ShowUpdateResultCallback(ShowUpdateResult));
            }
            else
            {
                // one or more updated failed, send message
                if (m_noError == false)
                {
                    // m_noError is set false by FinalizeUpdate on any nonzero return, and for a
                    // camera whose arguments cannot be built. It is reset only when a new batch is
                    // confirmed.
                    MessageBox.Show(this, "One or more devices failed. Check log for details", "Error encounted during update",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        // After all selected cameras are updated, this function is called
        private void OnMultipleCameraUpdateFinished(object sender, EventArgs e)
        {
            // repopulate
            PopulateCameraList();
            // show message
            ShowUpdateResult();
            // reselect
            ReselectCameras();
        }

        // Reselect cameras after updated
        private void ReselectCameras()
        {
            // Clears the selection and then reselects each row whose serial cell matches a serial
            // from the last batch. A row missing from the rebuilt grid stays unselected.
            if (InvokeRequired)
            {
                Invoke(new ReselectCamerasCallback(ReselectCameras));
            }
            else
            {
                this.m_cameraListDataGrid.ClearSelection();
                try
                {
                    // Any exception, such as a null cell value, stops reselection silently, and
                    // rows already selected stay selected.
                    for (int i = 0; i < m_selectedCameras.Count; i++)
                    {
                        string serial = m_selectedCameras[i];
                        for (int j = 0; j < m_cameraListDataGrid.RowCount; j++)
                        {
                            // Only the first row whose serial matches is selected per serial.
                            if (m_cameraListDataGrid.Rows[j].Cells[4].Value.ToString().Equals(serial))
                            {
                                m_cameraListDataGrid.Rows[j].Selected = true;
                                break;
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        // update the Enable/Disable state of the Ladybug2 head check box based on the camera's status
        private void updateLD2HeadControl()
        {
            // Starts false, so an empty selection, an uninitialized window or a rebuild in
            // progress all leave the box disabled.
            Boolean isLD2HeadEnabled = false;
            if (m_initialized && m_cameraListDataGrid.RowCount != 0 && m_populatingCameras == false)
            {
                // Enabled only if every selected row's name text occurs inside "Compressor",
                // ignoring case. Example: names "Compressor" and "compressor" enable it, but
                // "Ladybug Compressor" does not, and the first non-matching row ends the loop.
                foreach (DataGridViewRow row in m_cameraListDataGrid.SelectedRows)
                {
                    if ("Compressor".IndexOf(row.Cells[1].Value.ToString(), 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        isLD2HeadEnabled = true;
                    }
                    else
                    {
                        isLD2HeadEnabled = false;
                        break;
                    }
                }
            }

            if (isLD2HeadEnabled)
            {
                this.m_ladybug2HeadCheckBox.Enabled = true;
            }
            else
            {
                this.m_ladybug2HeadCheckBox.Enabled = false;
            }
        }

        /// <summary>
        /// Runs on every selection change, including those raised while PopulateCameraList clears
        /// and adds rows. It sets force IP, then the Ladybug2 head box.
        /// </summary>
        private void m_cameraListDataGrid_SelectionChanged(object sender, EventArgs e)
        {
            // allow force ip when only a single device has been selected
            if (m_cameraListDataGrid.SelectedRows.Count == 1 && "GigE".IndexOf(m_cameraListDataGrid.CurrentRow.Cells[2].Value.ToString(), 0, StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                EnableForceIPButton(true);
            }
            else
            {
                EnableForceIPButton(false);
            }

            updateLD2HeadControl();
        }


        // update the log text box
        private void UpdateTextBox(FirmwareUpdateDataSet dataset)
        {
            // Writes a banner for one camera into the log, marshalled to the UI thread.
            if (InvokeRequired)
            {
                Invoke(new OnUpdateTextBox(UpdateTextBox), new object[] { dataset });
            }
            else
            {
                m_logTextBox.AppendText(Environment.NewLine);
                // The header ends in "\n", which counts toward its length. Example: "Updating X
                // (1)\n" has 15 characters, so each rule line is 15 '=' characters.
                string header = String.Format("Updating {0} ({1})\n", dataset.PartNumberString, dataset.SerialNumberString);
                m_logTextBox.AppendText(new string('=', header.Length));
                m_logTextBox.AppendText(Environment.NewLine);
                m_logTextBox.AppendText(header);
                m_logTextBox.AppendText(new string('=', header.Length));
                m_logTextBox.AppendText(Environment.NewLine);
            }
        }


        // Start update each firmware in a thread.
        // the semaphore will block the thread and unblock the thread one by one.
        // thus enforcing only one update at a time.
        private void StartUpdateFirmware(Object data)
        {
            // wait until no other update is running
            m_mySemaphore.WaitOne();
            // The data set that contains the following data
            FirmwareUpdateDataSet dataset = (FirmwareUpdateDataSet)(data);

            // Disable most of the control
            PutControlsInUpdatingState(true);

            // assemble the argument that will be passed to the updator library, n for node or nn for SNR
            int argsCounter;
            // argsCounter counts how many leading entries of argv are filled. The library receives
            // both.
            String[] argv;

            // if the arguments can not be generated, abort
            if (!GenerateArguments(out argsCounter, out argv, dataset))
            {
                // When arguments cannot be built, the camera counts as failed and the semaphore
                // is released so the next queued camera can still proceed. The last camera of the
                // batch raises the finish event as below.
                PutControlsInUpdatingState(false);
                // A camera whose arguments cannot be built counts as a failure for the batch
                // summary.
                m_noError = false;
                m_mySemaphore.Release();
                // Decrementing is how the batch knows its last camera. The thread that reaches
                // zero raises the finish event on its own thread, and that event's handlers then
                // marshal to the UI.
                if (--m_camerasToUpdate == 0)
                {
                    m_finishedUpdatingMultipleCameras.Invoke(this, new EventArgs());
                }
                return;
            }

            // The banner is written only once arguments exist, so cameras that fail argument
            // building get no banner.
            UpdateTextBox(dataset);

            // update firmware
            int retVal = m_eventMgr.StartUpdateFirmware(argsCounter, argv, m_ladybug2HeadCheckBox.Checked);

            // Runs synchronously on the UI thread, so the result is displayed before the semaphore
            // lets the next camera start.
            FinalizeUpdate(retVal);

            // Lets the next waiting thread start writing its camera.
            m_mySemaphore.Release();

            if (--m_camerasToUpdate == 0)
            {
                m_finishedUpdatingMultipleCameras.Invoke(this, new EventArgs());
            }
        }

        // report a summary of the operation
        private void FinalizeUpdate(int retVal)
        {
            // Reports one camera's result on the UI thread. It restores the idle control state,
            // shows the outcome and resets both progress bars.
            if (InvokeRequired)
            {
                Invoke(new FinalizeUpdateCallback(FinalizeUpdate), new object[] { retVal });
            }
            else
            {
                // inform the user that the operation is done.
                PutControlsInUpdatingState(false);

                // modify window
                switch (retVal)
                {
                    // Zero is the only return value treated as success; any other value marks the
                    // batch as failed.
                    case 0:
                        m_currentOperationValue.Text = "Update complete.";
                        break;

                    default:
                        m_currentOperationValue.Text = "Update failed.";
                        m_noError = false;
                        break;
                }

                // The bars are reset after every camera, so global progress restarts for each
                // camera in a batch.
                m_globalProgressBar.Value = 0;
                m_localProgressBar.Value = 0;
            }

        }

        // assemble the argument that will be passed to the updator library, n for node or nn for SNR
        private bool GenerateArguments(out int argsCounter, out String[] argv, FirmwareUpdateDataSet dataset)
        {
            // Fills argv in this order: program path, firmware path, camera identity, -GUI, the
            // optional clear flag, then any user options. Example: serial "12345", name "Cam", no
            // options gives the program path, the firmware path, "-SNR12345", "-PTNCam", "-GUI".
            // The array has 256 slots, so more entries than that throw IndexOutOfRangeException.
            argv = new String[256];
            argsCounter = 0;

            // Program name
            argv[argsCounter++] = Environment.GetCommandLineArgs()[0];

            // The firmware file
            argv[argsCounter++] = dataset.FirmwarePath;

            String serialNumber = dataset.SerialNumberString;
            String partNumber = dataset.PartNumberString;
            int serialNumberInt = 0;
            // A serial that does not fit an Int32, such as "4000000000", fails to parse and goes
            // to the node path below, the same as a serial of 0.
            Boolean isParsed = Int32.TryParse(serialNumber, out serialNumberInt);

            // Node number or SNR number
            if (m_cameraListDataGrid.SelectedRows.Count > 0)
            {
                if (isParsed == false || serialNumberInt == 0)
                {
                    OnReceiveUpdatorMessage("Failed to get serial number from camera.");

                    String nodeNumberString = dataset.NodeNumberString;

                    OnReceiveUpdatorMessage(String.Format("Attempting to program by node Number({0}).", nodeNumberString));

                    int nodeNumberInt = -1;
                    // Example: node "3" produces "-N3". Text that does not parse, or a negative
                    // node, aborts this camera.
                    if (!Int32.TryParse(nodeNumberString, out nodeNumberInt) || nodeNumberInt < 0)
                    {
                        OnReceiveUpdatorMessage(String.Format("Invalid node number.{0}Abort update.", Environment.NewLine));
                        return false;
                    }
                    argv[argsCounter++] = String.Format("-N{0}", nodeNumberInt);
                }
                else
                {
                    // Serial mode passes both the serial and the model name from the grid's name
                    // column.
                    argv[argsCounter++] = String.Format("-SNR{0}", serialNumber);
                    argv[argsCounter++] = String.Format("-PTN{0}", partNumber);
                }
            }
            else
            {
                ShowErrorMessageDialog(
                    String.Format("Error updating firmware.{0}Please select a camera.", Environment.NewLine));
                return false;
            }

            // Allow the updator library to take the control
            argv[argsCounter++] = "-GUI";

            // Clear memory channels
            if (m_clearMemoryChannelsCheckBox.Checked == true)
            {
                argv[argsCounter++] = "-clearMemChannel";
            }

            // Additional options from TextBox
            if (m_textOptionsValue.Text.Length > 0)
            {
                // Splitting on single spaces turns two adjacent spaces into an empty argument.
                // Each piece is appended in the order typed.
                String[] options = m_textOptionsValue.Text.Split(' ');

                for (int i = 0; i < options.Length; ++i)
                {
                    argv[argsCounter++] = options[i];
                }
            }

            return true;
        }

        // Call back fucntion for when the user clicks the open button to open a firmware file.
        private void OnOpenFileButtonClick(object sender, System.EventArgs e)
        {
            // The dialog's filter, set in InitializeComponent, offers firmware, calibration or all
            // files.
            DialogResult result = m_openFirmwareFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Setting the text raises TextChanged, which enables the Update button.
                m_firmwareUpdateFileValue.Text = m_openFirmwareFileDialog.FileName;
            }
        }

        /// <summary>
        /// Encrypts the file at the path in the file box after checking that it exists. The button
        /// is hidden at startup, so this handler runs only if something makes it visible.
        /// </summary>
        private void OnEncryptFileButtonClick(object sender, System.EventArgs e)
        {
            String fullPath = m_firmwareUpdateFileValue.Text;

            if (File.Exists(fullPath))
            {
                m_eventMgr.EncryptFile(fullPath);
            }
            else
            {
                ShowErrorMessageDialog(
                    String.Format("The firmware file does not exist.{0}Please select a valid firmware file.", Environment.NewLine)
                );
            }
        }

        private void m_firmwareUpdateFileValue_TextChanged(object sender, EventArgs e)
        {
            // Any non-empty text enables Update. Whether the file exists is checked only when
            // Update is clicked.
            if (m_firmwareUpdateFileValue.TextLength != 0)
            {
                m_updateFirmwareButton.Enabled = true;
            }
            else
            {
                m_updateFirmwareButton.Enabled = false;
            }
        }

        // No special model can be selected at this point.
        // It will need additional work and support from updator library
        private void InitializeModelAndPartComboBox()
        {
            // Both combo boxes are hidden and never filled.
            m_MOComboBox.Visible = false;
            m_partComboBox.Visible = false;
        }
        #endregion

        /// <summary>
        /// Each delegate matches one self-marshalling method's signature, so Invoke can call that
        /// method again on the UI thread with the same arguments.
        /// </summary>
        private delegate void DisableCamListControlsCallback();
        private delegate void EnableButtonsCallback(bool isEnabled);
        private delegate void EnableCamListButtonsDelegate();
        private delegate void EnableForceIPButtonCallback(bool isEnabled);
        private delegate void FinalizeUpdateCallback(int retVal);
        private delegate void LogMessageCallback(string message);
        private delegate void OnProgressChangedCallback(string action, int globalPercent, int currentPercent);
        private delegate void OnUpdateTextBox(FirmwareUpdateDataSet dataset);
        private delegate void PopulateCameraCallback();
        private delegate void PutControlsInUpdatingStateCallback(bool isInUpdatingState);
        private delegate void ReselectCamerasCallback();
        private delegate void ShowUpdateResultCallback();

        // Data needed by an update thread for a single camera
        private struct FirmwareUpdateDataSet
        {
            /// <summary>
            /// Row index at click time; nothing in this form reads it after the dataset is built.
            /// </summary>
            public int Index;
            /// <summary>
            /// The same path from the file box for every camera in a batch.
            /// </summary>
            public string FirmwarePath;
            /// <summary>
            /// Text of grid cell 4. GenerateArguments parses it to choose serial or node
            /// addressing, and ReselectCameras matches on it.
            /// </summary>
            public string SerialNumberString;
            /// <summary>
            /// Text of grid cell 1, the model name. It is passed after -PTN and shown in the log
            /// banner.
            /// </summary>
            public string PartNumberString;
            /// <summary>
            /// Text of grid cell 0. It is used only when the serial cannot be used.
            /// </summary>
            public string NodeNumberString;
        }
    }
}
