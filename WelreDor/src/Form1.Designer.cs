namespace WelreDor
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.programToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.automaticSearchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.recentFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.additonalKeyborToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.coolDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pauseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quickStopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.programToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.paceWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.touchModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.arabicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chineseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dutchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.englishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.frenchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deutschToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.greekToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.italianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.japaneseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.latvianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lithuanianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.portugueseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.russianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.espanolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generalSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.firmwareUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.personendatenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.targetParametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.speedAndAccelerationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.elevationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeDurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectHearRateSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.manualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openLogFileDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateStateReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteCoscomCacheToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quasanoImWebToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateOptionsFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.safetyInstructionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.ConnectionStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.StatusInfo = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.programToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.deviceToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.MenuActivate += new System.EventHandler(this.menuStrip1_MenuActivate_1);
            // 
            // programToolStripMenuItem
            // 
            this.programToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.closeToolStripMenuItem1,
            this.toolStripSeparator1,
            this.propertiesToolStripMenuItem,
            this.toolStripSeparator2,
            this.connectToolStripMenuItem,
            this.automaticSearchToolStripMenuItem,
            this.toolStripSeparator3,
            this.recentFilesToolStripMenuItem,
            this.quitToolStripMenuItem});
            this.programToolStripMenuItem.Name = "programToolStripMenuItem";
            resources.ApplyResources(this.programToolStripMenuItem, "programToolStripMenuItem");
            this.programToolStripMenuItem.DropDownOpening += new System.EventHandler(this.programToolStripMenuItem_DropDownOpening);
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
            this.newToolStripMenuItem.Click += new System.EventHandler(this.NewConnectionToolStripMenuItem_Click);
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            resources.ApplyResources(this.saveAsToolStripMenuItem, "saveAsToolStripMenuItem");
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem1
            // 
            this.closeToolStripMenuItem1.Name = "closeToolStripMenuItem1";
            resources.ApplyResources(this.closeToolStripMenuItem1, "closeToolStripMenuItem1");
            this.closeToolStripMenuItem1.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            resources.ApplyResources(this.propertiesToolStripMenuItem, "propertiesToolStripMenuItem");
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            resources.ApplyResources(this.connectToolStripMenuItem, "connectToolStripMenuItem");
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.manualToolStripMenuItem_Click);
            // 
            // automaticSearchToolStripMenuItem
            // 
            this.automaticSearchToolStripMenuItem.Name = "automaticSearchToolStripMenuItem";
            resources.ApplyResources(this.automaticSearchToolStripMenuItem, "automaticSearchToolStripMenuItem");
            this.automaticSearchToolStripMenuItem.Click += new System.EventHandler(this.startToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // recentFilesToolStripMenuItem
            // 
            this.recentFilesToolStripMenuItem.Name = "recentFilesToolStripMenuItem";
            resources.ApplyResources(this.recentFilesToolStripMenuItem, "recentFilesToolStripMenuItem");
            // 
            // quitToolStripMenuItem
            // 
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            resources.ApplyResources(this.quitToolStripMenuItem, "quitToolStripMenuItem");
            this.quitToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem1_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.additonalKeyborToolStripMenuItem,
            this.paceWindowToolStripMenuItem,
            this.touchModeToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
            this.viewToolStripMenuItem.DropDownOpening += new System.EventHandler(this.viewToolStripMenuItem_DropDownOpening);
            // 
            // additonalKeyborToolStripMenuItem
            // 
            this.additonalKeyborToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.coolDownToolStripMenuItem,
            this.pauseToolStripMenuItem,
            this.quickStopToolStripMenuItem,
            this.programToolStripMenuItem1});
            this.additonalKeyborToolStripMenuItem.Name = "additonalKeyborToolStripMenuItem";
            resources.ApplyResources(this.additonalKeyborToolStripMenuItem, "additonalKeyborToolStripMenuItem");
            // 
            // coolDownToolStripMenuItem
            // 
            this.coolDownToolStripMenuItem.Name = "coolDownToolStripMenuItem";
            resources.ApplyResources(this.coolDownToolStripMenuItem, "coolDownToolStripMenuItem");
            this.coolDownToolStripMenuItem.Click += new System.EventHandler(this.coolDownToolStripMenuItem_Click);
            // 
            // pauseToolStripMenuItem
            // 
            this.pauseToolStripMenuItem.Name = "pauseToolStripMenuItem";
            resources.ApplyResources(this.pauseToolStripMenuItem, "pauseToolStripMenuItem");
            this.pauseToolStripMenuItem.Click += new System.EventHandler(this.resetToolStripMenuItem_Click);
            // 
            // quickStopToolStripMenuItem
            // 
            this.quickStopToolStripMenuItem.Name = "quickStopToolStripMenuItem";
            resources.ApplyResources(this.quickStopToolStripMenuItem, "quickStopToolStripMenuItem");
            this.quickStopToolStripMenuItem.Click += new System.EventHandler(this.quickStopToolStripMenuItem_Click);
            // 
            // programToolStripMenuItem1
            // 
            this.programToolStripMenuItem1.Name = "programToolStripMenuItem1";
            resources.ApplyResources(this.programToolStripMenuItem1, "programToolStripMenuItem1");
            this.programToolStripMenuItem1.Click += new System.EventHandler(this.programToolStripMenuItem1_Click);
            // 
            // paceWindowToolStripMenuItem
            // 
            this.paceWindowToolStripMenuItem.Name = "paceWindowToolStripMenuItem";
            resources.ApplyResources(this.paceWindowToolStripMenuItem, "paceWindowToolStripMenuItem");
            this.paceWindowToolStripMenuItem.Click += new System.EventHandler(this.paceWindowToolStripMenuItem_Click);
            // 
            // touchModeToolStripMenuItem
            // 
            this.touchModeToolStripMenuItem.Name = "touchModeToolStripMenuItem";
            resources.ApplyResources(this.touchModeToolStripMenuItem, "touchModeToolStripMenuItem");
            this.touchModeToolStripMenuItem.Click += new System.EventHandler(this.touchModeToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.languageToolStripMenuItem,
            this.generalSettingsToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            resources.ApplyResources(this.optionsToolStripMenuItem, "optionsToolStripMenuItem");
            this.optionsToolStripMenuItem.DropDownOpening += new System.EventHandler(this.optionsToolStripMenuItem_DropDownOpening);
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.arabicToolStripMenuItem,
            this.chineseToolStripMenuItem,
            this.dutchToolStripMenuItem,
            this.englishToolStripMenuItem,
            this.frenchToolStripMenuItem,
            this.deutschToolStripMenuItem,
            this.greekToolStripMenuItem,
            this.italianToolStripMenuItem,
            this.japaneseToolStripMenuItem,
            this.latvianToolStripMenuItem,
            this.lithuanianToolStripMenuItem,
            this.portugueseToolStripMenuItem,
            this.russianToolStripMenuItem,
            this.espanolToolStripMenuItem});
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            resources.ApplyResources(this.languageToolStripMenuItem, "languageToolStripMenuItem");
            // 
            // arabicToolStripMenuItem
            // 
            this.arabicToolStripMenuItem.Name = "arabicToolStripMenuItem";
            resources.ApplyResources(this.arabicToolStripMenuItem, "arabicToolStripMenuItem");
            this.arabicToolStripMenuItem.Click += new System.EventHandler(this.arabicToolStripMenuItem_Click);
            // 
            // chineseToolStripMenuItem
            // 
            this.chineseToolStripMenuItem.Name = "chineseToolStripMenuItem";
            resources.ApplyResources(this.chineseToolStripMenuItem, "chineseToolStripMenuItem");
            this.chineseToolStripMenuItem.Click += new System.EventHandler(this.chineseToolStripMenuItem_Click);
            // 
            // dutchToolStripMenuItem
            // 
            this.dutchToolStripMenuItem.Name = "dutchToolStripMenuItem";
            resources.ApplyResources(this.dutchToolStripMenuItem, "dutchToolStripMenuItem");
            this.dutchToolStripMenuItem.Click += new System.EventHandler(this.dutchToolStripMenuItem_Click);
            // 
            // englishToolStripMenuItem
            // 
            this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
            resources.ApplyResources(this.englishToolStripMenuItem, "englishToolStripMenuItem");
            this.englishToolStripMenuItem.Click += new System.EventHandler(this.englischToolStripMenuItem_Click);
            // 
            // frenchToolStripMenuItem
            // 
            this.frenchToolStripMenuItem.Name = "frenchToolStripMenuItem";
            resources.ApplyResources(this.frenchToolStripMenuItem, "frenchToolStripMenuItem");
            this.frenchToolStripMenuItem.Click += new System.EventHandler(this.frenchToolStripMenuItem_Click);
            // 
            // deutschToolStripMenuItem
            // 
            this.deutschToolStripMenuItem.Name = "deutschToolStripMenuItem";
            resources.ApplyResources(this.deutschToolStripMenuItem, "deutschToolStripMenuItem");
            this.deutschToolStripMenuItem.Click += new System.EventHandler(this.germanToolStripMenuItem_Click);
            // 
            // greekToolStripMenuItem
            // 
            this.greekToolStripMenuItem.Name = "greekToolStripMenuItem";
            resources.ApplyResources(this.greekToolStripMenuItem, "greekToolStripMenuItem");
            this.greekToolStripMenuItem.Click += new System.EventHandler(this.greekToolStripMenuItem_Click);
            // 
            // italianToolStripMenuItem
            // 
            this.italianToolStripMenuItem.Name = "italianToolStripMenuItem";
            resources.ApplyResources(this.italianToolStripMenuItem, "italianToolStripMenuItem");
            this.italianToolStripMenuItem.Click += new System.EventHandler(this.italianToolStripMenuItem_Click);
            // 
            // japaneseToolStripMenuItem
            // 
            this.japaneseToolStripMenuItem.Name = "japaneseToolStripMenuItem";
            resources.ApplyResources(this.japaneseToolStripMenuItem, "japaneseToolStripMenuItem");
            this.japaneseToolStripMenuItem.Click += new System.EventHandler(this.japaneseToolStripMenuItem_Click);
            // 
            // latvianToolStripMenuItem
            // 
            this.latvianToolStripMenuItem.Name = "latvianToolStripMenuItem";
            resources.ApplyResources(this.latvianToolStripMenuItem, "latvianToolStripMenuItem");
            this.latvianToolStripMenuItem.Click += new System.EventHandler(this.latvianToolStripMenuItem_Click);
            // 
            // lithuanianToolStripMenuItem
            // 
            this.lithuanianToolStripMenuItem.Name = "lithuanianToolStripMenuItem";
            resources.ApplyResources(this.lithuanianToolStripMenuItem, "lithuanianToolStripMenuItem");
            this.lithuanianToolStripMenuItem.Click += new System.EventHandler(this.lithuanianToolStripMenuItem_Click);
            // 
            // portugueseToolStripMenuItem
            // 
            this.portugueseToolStripMenuItem.Name = "portugueseToolStripMenuItem";
            resources.ApplyResources(this.portugueseToolStripMenuItem, "portugueseToolStripMenuItem");
            this.portugueseToolStripMenuItem.Click += new System.EventHandler(this.portugueseToolStripMenuItem_Click);
            // 
            // russianToolStripMenuItem
            // 
            this.russianToolStripMenuItem.Name = "russianToolStripMenuItem";
            resources.ApplyResources(this.russianToolStripMenuItem, "russianToolStripMenuItem");
            this.russianToolStripMenuItem.Click += new System.EventHandler(this.russianToolStripMenuItem_Click);
            // 
            // espanolToolStripMenuItem
            // 
            this.espanolToolStripMenuItem.Name = "espanolToolStripMenuItem";
            resources.ApplyResources(this.espanolToolStripMenuItem, "espanolToolStripMenuItem");
            this.espanolToolStripMenuItem.Click += new System.EventHandler(this.espanolToolStripMenuItem_Click);
            // 
            // generalSettingsToolStripMenuItem
            // 
            this.generalSettingsToolStripMenuItem.Name = "generalSettingsToolStripMenuItem";
            resources.ApplyResources(this.generalSettingsToolStripMenuItem, "generalSettingsToolStripMenuItem");
            this.generalSettingsToolStripMenuItem.Click += new System.EventHandler(this.generalSettingsToolStripMenuItem_Click);
            // 
            // deviceToolStripMenuItem
            // 
            this.deviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem1,
            this.firmwareUpdateToolStripMenuItem,
            this.deviceInformationToolStripMenuItem,
            this.personendatenToolStripMenuItem,
            this.targetParametersToolStripMenuItem,
            this.selectHearRateSourceToolStripMenuItem});
            this.deviceToolStripMenuItem.Name = "deviceToolStripMenuItem";
            resources.ApplyResources(this.deviceToolStripMenuItem, "deviceToolStripMenuItem");
            // 
            // optionsToolStripMenuItem1
            // 
            this.optionsToolStripMenuItem1.Name = "optionsToolStripMenuItem1";
            resources.ApplyResources(this.optionsToolStripMenuItem1, "optionsToolStripMenuItem1");
            this.optionsToolStripMenuItem1.Click += new System.EventHandler(this.editSettingsToolStripMenuItem_Click);
            // 
            // firmwareUpdateToolStripMenuItem
            // 
            this.firmwareUpdateToolStripMenuItem.Name = "firmwareUpdateToolStripMenuItem";
            resources.ApplyResources(this.firmwareUpdateToolStripMenuItem, "firmwareUpdateToolStripMenuItem");
            this.firmwareUpdateToolStripMenuItem.Click += new System.EventHandler(this.firmwareUpdateToolStripMenuItem_Click);
            // 
            // deviceInformationToolStripMenuItem
            // 
            resources.ApplyResources(this.deviceInformationToolStripMenuItem, "deviceInformationToolStripMenuItem");
            this.deviceInformationToolStripMenuItem.Name = "deviceInformationToolStripMenuItem";
            this.deviceInformationToolStripMenuItem.Click += new System.EventHandler(this.deviceInformationToolStripMenuItem_Click);
            // 
            // personendatenToolStripMenuItem
            // 
            this.personendatenToolStripMenuItem.Name = "personendatenToolStripMenuItem";
            resources.ApplyResources(this.personendatenToolStripMenuItem, "personendatenToolStripMenuItem");
            this.personendatenToolStripMenuItem.Click += new System.EventHandler(this.personendatenToolStripMenuItem_Click);
            // 
            // targetParametersToolStripMenuItem
            // 
            this.targetParametersToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.speedAndAccelerationToolStripMenuItem,
            this.elevationToolStripMenuItem,
            this.timeDurationToolStripMenuItem});
            this.targetParametersToolStripMenuItem.Name = "targetParametersToolStripMenuItem";
            resources.ApplyResources(this.targetParametersToolStripMenuItem, "targetParametersToolStripMenuItem");
            // 
            // speedAndAccelerationToolStripMenuItem
            // 
            this.speedAndAccelerationToolStripMenuItem.Name = "speedAndAccelerationToolStripMenuItem";
            resources.ApplyResources(this.speedAndAccelerationToolStripMenuItem, "speedAndAccelerationToolStripMenuItem");
            this.speedAndAccelerationToolStripMenuItem.Click += new System.EventHandler(this.speedAndAccelerationToolStripMenuItem_Click);
            // 
            // elevationToolStripMenuItem
            // 
            this.elevationToolStripMenuItem.Name = "elevationToolStripMenuItem";
            resources.ApplyResources(this.elevationToolStripMenuItem, "elevationToolStripMenuItem");
            this.elevationToolStripMenuItem.Click += new System.EventHandler(this.elevationToolStripMenuItem_Click);
            // 
            // timeDurationToolStripMenuItem
            // 
            this.timeDurationToolStripMenuItem.Name = "timeDurationToolStripMenuItem";
            resources.ApplyResources(this.timeDurationToolStripMenuItem, "timeDurationToolStripMenuItem");
            this.timeDurationToolStripMenuItem.Click += new System.EventHandler(this.timeDurationToolStripMenuItem_Click);
            // 
            // selectHearRateSourceToolStripMenuItem
            // 
            this.selectHearRateSourceToolStripMenuItem.Name = "selectHearRateSourceToolStripMenuItem";
            resources.ApplyResources(this.selectHearRateSourceToolStripMenuItem, "selectHearRateSourceToolStripMenuItem");
            this.selectHearRateSourceToolStripMenuItem.Click += new System.EventHandler(this.selectHearRateSourceToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem1,
            this.manualToolStripMenuItem,
            this.openLogFileDirectoryToolStripMenuItem,
            this.generateStateReportToolStripMenuItem,
            this.deleteCoscomCacheToolStripMenuItem,
            this.quasanoImWebToolStripMenuItem,
            this.updateOptionsFileToolStripMenuItem,
            this.safetyInstructionsToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // helpToolStripMenuItem1
            // 
            this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
            resources.ApplyResources(this.helpToolStripMenuItem1, "helpToolStripMenuItem1");
            this.helpToolStripMenuItem1.Click += new System.EventHandler(this.helpToolStripMenuItem1_Click_1);
            // 
            // manualToolStripMenuItem
            // 
            this.manualToolStripMenuItem.Name = "manualToolStripMenuItem";
            resources.ApplyResources(this.manualToolStripMenuItem, "manualToolStripMenuItem");
            this.manualToolStripMenuItem.Click += new System.EventHandler(this.manualToolStripMenuItem_Click_1);
            // 
            // openLogFileDirectoryToolStripMenuItem
            // 
            this.openLogFileDirectoryToolStripMenuItem.Name = "openLogFileDirectoryToolStripMenuItem";
            resources.ApplyResources(this.openLogFileDirectoryToolStripMenuItem, "openLogFileDirectoryToolStripMenuItem");
            this.openLogFileDirectoryToolStripMenuItem.Click += new System.EventHandler(this.openLogFileDirectoryToolStripMenuItem_Click);
            // 
            // generateStateReportToolStripMenuItem
            // 
            this.generateStateReportToolStripMenuItem.Name = "generateStateReportToolStripMenuItem";
            resources.ApplyResources(this.generateStateReportToolStripMenuItem, "generateStateReportToolStripMenuItem");
            this.generateStateReportToolStripMenuItem.Click += new System.EventHandler(this.generateStateReportToolStripMenuItem_Click);
            // 
            // deleteCoscomCacheToolStripMenuItem
            // 
            this.deleteCoscomCacheToolStripMenuItem.Name = "deleteCoscomCacheToolStripMenuItem";
            resources.ApplyResources(this.deleteCoscomCacheToolStripMenuItem, "deleteCoscomCacheToolStripMenuItem");
            this.deleteCoscomCacheToolStripMenuItem.Click += new System.EventHandler(this.deleteCoscomCacheToolStripMenuItem_Click);
            // 
            // quasanoImWebToolStripMenuItem
            // 
            this.quasanoImWebToolStripMenuItem.Name = "quasanoImWebToolStripMenuItem";
            resources.ApplyResources(this.quasanoImWebToolStripMenuItem, "quasanoImWebToolStripMenuItem");
            this.quasanoImWebToolStripMenuItem.Click += new System.EventHandler(this.quasanoImWebToolStripMenuItem_Click);
            // 
            // updateOptionsFileToolStripMenuItem
            // 
            this.updateOptionsFileToolStripMenuItem.Name = "updateOptionsFileToolStripMenuItem";
            resources.ApplyResources(this.updateOptionsFileToolStripMenuItem, "updateOptionsFileToolStripMenuItem");
            this.updateOptionsFileToolStripMenuItem.Click += new System.EventHandler(this.updateOptionsFileToolStripMenuItem_Click);
            // 
            // safetyInstructionsToolStripMenuItem
            // 
            this.safetyInstructionsToolStripMenuItem.Name = "safetyInstructionsToolStripMenuItem";
            resources.ApplyResources(this.safetyInstructionsToolStripMenuItem, "safetyInstructionsToolStripMenuItem");
            this.safetyInstructionsToolStripMenuItem.Click += new System.EventHandler(this.safetyInstructionsToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ConnectionStatus,
            this.StatusInfo});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            // 
            // ConnectionStatus
            // 
            this.ConnectionStatus.Name = "ConnectionStatus";
            resources.ApplyResources(this.ConnectionStatus, "ConnectionStatus");
            // 
            // StatusInfo
            // 
            this.StatusInfo.Name = "StatusInfo";
            resources.ApplyResources(this.StatusInfo, "StatusInfo");
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.statusStrip1);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem programToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem languageToolStripMenuItem;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem quitToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel StatusInfo;
        private System.Windows.Forms.ToolStripMenuItem generalSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel ConnectionStatus;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem recentFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem automaticSearchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem additonalKeyborToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem coolDownToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pauseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem firmwareUpdateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quickStopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem programToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem deutschToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem englishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem targetParametersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem speedAndAccelerationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem elevationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeDurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manualToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quasanoImWebToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem personendatenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deviceInformationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openLogFileDirectoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem deleteCoscomCacheToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateStateReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem paceWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateOptionsFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem touchModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem frenchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem safetyInstructionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem chineseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem japaneseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem espanolToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem arabicToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem greekToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem italianToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lithuanianToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem latvianToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dutchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem portugueseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem russianToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectHearRateSourceToolStripMenuItem;
    }
}
