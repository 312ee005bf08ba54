/*
 * Shows the options for a migration copy or merge, fills its controls from the values the caller
 * passes in, and hands the user's choices back through read-only properties. The constructor
 * stores the copy type and settings, then calls InitControls, which picks the controls to show and
 * resizes the form. The two CheckedChanged handlers keep the overwrite, maintain and category
 * controls enabled to match the chosen mode. okButton_Click copies the controls back into the
 * fields, so callers should read the properties only after the dialog closes with OK.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;

namespace Autodesk.Ace.AceMigrationUtil.Dialog
{       
   public class OptionsDlg : Form
   {
      /// <summary>
      /// Localized text built on OK, for example "&lt;copy text&gt;;&lt;overwrite text&gt;" when
      /// copy and its overwrite box are both checked.
      /// </summary>
      string m_copyMergeOptionForDisplay;
      /// <summary>
      /// Holds the resource key "IDS_OPTION_COPY" or "IDS_OPTION_MERGE", or empty if neither radio
      /// button was checked. InitControls tests the same key, so passing it back in restores the
      /// same selection.
      /// </summary>
      string m_copyMergeOption;
      Process.DatabaseOptions m_dbOption;
      /// <summary>
      /// Set once in the constructor; both handlers read it to decide which controls they touch.
      /// </summary>
      CopyType m_dlgCopyType;
      /// <summary>
      /// Written only in okButton_Click, and true only when the checked mode's own overwrite box is
      /// checked.
      /// </summary>
      bool m_overwrite;
      Process.CategorySettings m_catSettings;

      private System.ComponentModel.IContainer components;
      private RadioButton copyRadioButton;
      private RadioButton mergeRadioButton;
      private CheckBox copyOverwriteCheckBox;
      private CheckBox mergeOverwriteCheckBox;
      private CheckBox userFieldsCheckBox;
      private CheckBox textValueFieldsCheckBox;
      private CheckBox webLinkFieldscheckBox;
      private Button okButton;
      private Button cancelButton;
      private GroupBox groupBox;
      private Label label;
      private Button helpButton;
      private Label comboLabel;
      private Label outputLabel;
      private TextBox comboTextBox;
      private TextBox outputTextBox;
      private TextBox inputTextBox;
      private Label inputLabel;
      private CheckBox settingsORcheckBox;

      #region Public Properties
      public string CopyMergeOption
      {
         get
         {
            return m_copyMergeOption;
         }
      }

      public string CopyMergeOptionForDisplay
      {
         get
         {
            return m_copyMergeOptionForDisplay;
         }
      }

      public Process.DatabaseOptions DBOption
      {
         get
         {
            return m_dbOption;
         }
      }

      public bool Overwrite
      {
         get
         {
            return m_overwrite;
         }
      }

      public Process.CategorySettings CatSettings
      {
         get
         {
            return m_catSettings;
         }
      }
      #endregion

      #region Constructor and event handlers
      /// <summary>
      /// Last factor passed to ScaleControl; it stays 1 by 1 until then. AdjustDialogForCategory
      /// multiplies its pixel gaps by it, so at a height factor of 1.5 the 20 pixel gap becomes 30.
      /// </summary>
      System.Drawing.SizeF m_scaleFactor = new System.Drawing.SizeF(1.0f, 1.0f);

      /// <summary>
      /// InitializeComponent must run before InitControls, which uses the controls. m_dlgCopyType
      /// is assigned first because checking the merge radio in InitControls fires
      /// mergeRadioButton_CheckedChanged, which reads it.
      /// </summary>
      public OptionsDlg(CopyType copyType, bool overwrite, string copyMergeOption, Process.DatabaseOptions dbOption, Process.CategorySettings catSettings)
      {
         InitializeComponent();
         m_dlgCopyType = copyType;
         m_catSettings = catSettings;
         m_dbOption = dbOption;
         InitControls(m_dlgCopyType, overwrite, copyMergeOption, dbOption, catSettings);
      }

      /// <summary>
      /// In DBCopy the maintain boxes are enabled only when merge is chosen and its overwrite box
      /// is checked; in CategoryMerge the category group follows the merge choice; other types only
      /// swap the two overwrite boxes.
      /// </summary>
      private void mergeRadioButton_CheckedChanged(object sender, EventArgs e)
      {
         copyOverwriteCheckBox.Enabled = !mergeRadioButton.Checked;
         mergeOverwriteCheckBox.Enabled = mergeRadioButton.Checked;

         if (m_dlgCopyType == CopyType.DBCopy)
         {
            if (mergeOverwriteCheckBox.Enabled && mergeOverwriteCheckBox.Checked)
            {
               SetMaintainCheckboxEnabledStatus(true);
            }
            else
            {
               SetMaintainCheckboxEnabledStatus(false);
            }
         }
         else if (m_dlgCopyType == CopyType.CategoryMerge)
         {
            groupBox.Enabled = mergeRadioButton.Checked;
         }
      }

      private void mergeOverwriteCheckBox_CheckedChanged(object sender, EventArgs e)
      {
         if (m_dlgCopyType == CopyType.DBCopy)
         {
            SetMaintainCheckboxEnabledStatus(mergeOverwriteCheckBox.Checked);
         }
      }

      /// <summary>
      /// Resets the outputs before reading the controls, so a second OK click never keeps old
      /// values.
      /// </summary>
      private void okButton_Click(object sender, EventArgs e)
      {
         m_copyMergeOption = string.Empty;
         m_copyMergeOptionForDisplay = string.Empty;
         m_overwrite = false;

         if (copyRadioButton.Checked)
         {
            m_copyMergeOption = "IDS_OPTION_COPY";
            m_copyMergeOptionForDisplay = Properties.Resources.IDS_OPTION_COPY;
            if (copyOverwriteCheckBox.Checked)
            {
               m_overwrite = true;
               m_copyMergeOptionForDisplay = string.Format(CultureInfo.CurrentCulture, "{0};{1}", m_copyMergeOptionForDisplay, Properties.Resources.IDS_OPTION_OVERWRITE);
            }
         }
         else
         {
            if (mergeRadioButton.Checked)
            {
               m_copyMergeOption = "IDS_OPTION_MERGE";
               m_copyMergeOptionForDisplay = Properties.Resources.IDS_OPTION_MERGE;
               if (mergeOverwriteCheckBox.Checked)
               {
                  m_overwrite = true;
                  m_copyMergeOptionForDisplay = string.Format(CultureInfo.CurrentCulture, "{0};{1}", m_copyMergeOptionForDisplay, Properties.Resources.IDS_OPTION_OVERWRITE);
               }

               // Only enabled boxes are read, so a box disabled through
               // SetMaintainCheckboxEnabledStatus leaves the value passed to the constructor as it
               // was.
               if (userFieldsCheckBox.Enabled)
               {
                  m_dbOption.maintainUserFields = userFieldsCheckBox.Checked;
               }

               if (textValueFieldsCheckBox.Enabled)
               {
                  m_dbOption.maintainTextValue = textValueFieldsCheckBox.Checked;
               }

               if (webLinkFieldscheckBox.Enabled)
               {
                  m_dbOption.maintainWebLink = webLinkFieldscheckBox.Checked;
               }
            }
         }

         // The group box is visible only after AdjustDialogForCategory(true), so category settings
         // are copied only for CategoryMerge, in copy mode too.
         if (groupBox.Visible)
         {
            m_catSettings.inputStr = inputTextBox.Text;
            m_catSettings.outputStr = outputTextBox.Text;
            m_catSettings.comboStr = comboTextBox.Text;
            m_catSettings.overwrite = settingsORcheckBox.Checked;
         }
      }

      private void helpButton_Click(object sender, EventArgs e)
      {
         Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(Common.ACEHELPFILENAME, "migration_options_dialog");
      }

      /// <summary>
      /// 0x100 and 0x104 are the Windows key-down and system-key-down messages. F1 opens help, and
      /// Escape closes the form directly. Every other key and message goes to the base class.
      /// </summary>
      protected override bool ProcessCmdKey(ref Message m, Keys k)
      {
         if (m.Msg != 0x100 && m.Msg != 0x104)
         {
            return (base.ProcessCmdKey(ref m, k));
         }

         switch (k)
         {
            case Keys.F1:
               helpButton_Click(this, EventArgs.Empty);
               return true;

            case Keys.Escape:
               Close();
               return true;
         }

         return (base.ProcessCmdKey(ref m, k));
      }
      #endregion

      /// <summary>
      /// Any option key other than "IDS_OPTION_COPY", including null or empty, selects merge.
      /// FileCopy sets no radio button; it only hides the merge controls.
      /// </summary>
      private void InitControls(CopyType copyType, bool overwrite, string copyMergeOption, Process.DatabaseOptions dbOption, Process.CategorySettings catSettings)
      {
         switch (copyType)
         {
            case CopyType.DBCopy:
               if (!string.IsNullOrEmpty(copyMergeOption) && copyMergeOption.Equals("IDS_OPTION_COPY"))
               {
                  copyRadioButton.Checked = true;
                  // Selecting copy does not change the merge radio, which starts unchecked, so no
                  // CheckedChanged fires and the enabled states must be set here by hand.
                  mergeOverwriteCheckBox.Enabled = false;
                  SetMaintainCheckboxEnabledStatus(false);
                  copyOverwriteCheckBox.Checked = overwrite;
               }
               else
               {
                  mergeRadioButton.Checked = true;
                  if (overwrite)
                  {
                     // Checking this box fires mergeOverwriteCheckBox_CheckedChanged, which
                     // enables the maintain boxes before their values are loaded below.
                     mergeOverwriteCheckBox.Checked = overwrite;
                     userFieldsCheckBox.Checked = dbOption.maintainUserFields;
                     textValueFieldsCheckBox.Checked = dbOption.maintainTextValue;
                     webLinkFieldscheckBox.Checked = dbOption.maintainWebLink;
                  }
                  else
                  {
                     SetMaintainCheckboxEnabledStatus(false);
                  }
               }
               AdjustDialogForCategory(false);
               break;

            case CopyType.FileMerge:
            case CopyType.CategoryMerge:
               HideControls(CopyType.FileMerge);
               if (!string.IsNullOrEmpty(copyMergeOption) && copyMergeOption.Equals("IDS_OPTION_COPY"))
               {
                  copyRadioButton.Checked = true;
                  mergeOverwriteCheckBox.Enabled = false;
                  copyOverwriteCheckBox.Checked = overwrite;
               }
               else
               {
                  mergeRadioButton.Checked = true;
                  mergeOverwriteCheckBox.Checked = overwrite;
               }
               if (copyType == CopyType.CategoryMerge)
               {
                  AdjustDialogForCategory(true);
                  inputTextBox.Text = catSettings.inputStr;
                  outputTextBox.Text = catSettings.outputStr;
                  comboTextBox.Text = catSettings.comboStr;
                  settingsORcheckBox.Checked = catSettings.overwrite;
                  // Matches the rule in mergeRadioButton_CheckedChanged, since that handler may
                  // not run if the radio was already in this state.
                  groupBox.Enabled = mergeRadioButton.Checked;
                  Text = Properties.Resources.IDS_CATEGORY_OPTIONS;
               }
               else
               {
                  AdjustDialogForCategory(false);
               }
               break;

            case CopyType.FileCopy:
               HideControls(CopyType.FileCopy);
               copyOverwriteCheckBox.Checked = overwrite;
               AdjustDialogForCategory(false);
               break;

            default:
               break;
         }
      }

      /// <summary>
      /// Hides the controls but leaves their Enabled state as it is. The maintain boxes are always
      /// hidden, and FileCopy also hides the merge choice.
      /// </summary>
      private void HideControls(CopyType copyType)
      {
         userFieldsCheckBox.Visible = false;
         textValueFieldsCheckBox.Visible = false;
         webLinkFieldscheckBox.Visible = false;
         if (copyType == CopyType.FileCopy)
         {
            mergeRadioButton.Visible = false;
            mergeOverwriteCheckBox.Visible = false;
         }
      }

      /// <summary>
      /// In category mode the group box sits 15 pixels below the merge overwrite box and the
      /// buttons 20 pixels below the group. The form height then fits the buttons plus a 12 pixel
      /// margin and the caption. Otherwise the form is a fixed 380 by 270, scaled, with OK placed 6
      /// pixels left of Cancel.
      /// </summary>
      private void AdjustDialogForCategory(bool isShowCategory)
      {
         // Form height minus client height, which is the title bar and borders, added back when
         // the height is set from client positions.
         int caption = Height - ClientRectangle.Height;
         if (isShowCategory)
         {
            groupBox.Visible = true;
            helpButton.Visible = true;
            groupBox.Top = mergeOverwriteCheckBox.Bottom + (int)(15 * m_scaleFactor.Height);
            okButton.Top = groupBox.Bottom + (int)(20 * m_scaleFactor.Height);

            cancelButton.Top = okButton.Top;
            helpButton.Top = okButton.Top;
            Height = okButton.Bottom + (int)(12 * m_scaleFactor.Height) + caption;
         }
         else
         {
            groupBox.Visible = false;
            helpButton.Visible = false;

            Height = (int)(270 * m_scaleFactor.Height);
            Width = (int)(380 * m_scaleFactor.Width);

            // With a factor of 1 and a 75 pixel wide Cancel button, Left is the client right edge
            // minus 87.
            cancelButton.Left = ClientRectangle.Right - (int)(12 * m_scaleFactor.Width) - cancelButton.Width;
            cancelButton.Top = Bottom - (int)(12 * m_scaleFactor.Height) - caption - cancelButton.Height;

            okButton.Left = cancelButton.Left - (int)(6 * m_scaleFactor.Width) - okButton.Width;
            okButton.Top = cancelButton.Top;
         }
      }

      /// <summary>
      /// Changes only Enabled; the Checked values stay, so re-enabling shows the earlier choices.
      /// </summary>
      private void SetMaintainCheckboxEnabledStatus(bool isEnable)
      {
         userFieldsCheckBox.Enabled = isEnable;
         textValueFieldsCheckBox.Enabled = isEnable;
         webLinkFieldscheckBox.Enabled = isEnable;
      }

      /// <summary>
      /// Records the factor before base scaling so later layout can scale its pixel constants the
      /// same way.
      /// </summary>
      protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
      {
         m_scaleFactor = new System.Drawing.SizeF(factor.Width, factor.Height);
         base.ScaleControl(factor, specified);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Wires the two CheckedChanged handlers and the OK and Help clicks. OK returns
      /// DialogResult.OK and Cancel returns DialogResult.Cancel, and they are also the form's Enter
      /// and Escape buttons.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsDlg));
         copyRadioButton = new RadioButton();
         mergeRadioButton = new RadioButton();
         copyOverwriteCheckBox = new CheckBox();
         mergeOverwriteCheckBox = new CheckBox();
         userFieldsCheckBox = new CheckBox();
         textValueFieldsCheckBox = new CheckBox();
         webLinkFieldscheckBox = new CheckBox();
         okButton = new Button();
         cancelButton = new Button();
         groupBox = new GroupBox();
         settingsORcheckBox = new CheckBox();
         comboLabel = new Label();
         outputLabel = new Label();
         comboTextBox = new TextBox();
         outputTextBox = new TextBox();
         inputTextBox = new TextBox();
         inputLabel = new Label();
         label = new Label();
         helpButton = new Button();
         groupBox.SuspendLayout();
         SuspendLayout();
         // 
         // copyRadioButton
         // 
         resources.ApplyResources(copyRadioButton, "copyRadioButton");
         copyRadioButton.Name = "copyRadioButton";
         copyRadioButton.TabStop = true;
         copyRadioButton.UseVisualStyleBackColor = true;
         // 
         // mergeRadioButton
         // 
         resources.ApplyResources(mergeRadioButton, "mergeRadioButton");
         mergeRadioButton.Name = "mergeRadioButton";
         mergeRadioButton.TabStop = true;
         mergeRadioButton.UseVisualStyleBackColor = true;
         mergeRadioButton.CheckedChanged += new EventHandler(mergeRadioButton_CheckedChanged);
         // 
         // copyOverwriteCheckBox
         // 
         resources.ApplyResources(copyOverwriteCheckBox, "copyOverwriteCheckBox");
         copyOverwriteCheckBox.Name = "copyOverwriteCheckBox";
         copyOverwriteCheckBox.UseVisualStyleBackColor = true;
         // 
         // mergeOverwriteCheckBox
         // 
         resources.ApplyResources(mergeOverwriteCheckBox, "mergeOverwriteCheckBox");
         mergeOverwriteCheckBox.Name = "mergeOverwriteCheckBox";
         mergeOverwriteCheckBox.UseVisualStyleBackColor = true;
         mergeOverwriteCheckBox.CheckedChanged += new EventHandler(mergeOverwriteCheckBox_CheckedChanged);
         // 
         // userFieldsCheckBox
         // 
         resources.ApplyResources(userFieldsCheckBox, "userFieldsCheckBox");
         userFieldsCheckBox.Name = "userFieldsCheckBox";
         userFieldsCheckBox.UseVisualStyleBackColor = true;
         // 
         // textValueFieldsCheckBox
         // 
         resources.ApplyResources(textValueFieldsCheckBox, "textValueFieldsCheckBox");
         textValueFieldsCheckBox.Name = "textValueFieldsCheckBox";
         textValueFieldsCheckBox.UseVisualStyleBackColor = true;
         // 
         // webLinkFieldscheckBox
         // 
         resources.ApplyResources(webLinkFieldscheckBox, "webLinkFieldscheckBox");
         webLinkFieldscheckBox.Name = "webLinkFieldscheckBox";
         webLinkFieldscheckBox.UseVisualStyleBackColor = true;
         // 
         // okButton
         // 
         okButton.DialogResult = DialogResult.OK;
         resources.ApplyResources(okButton, "okButton");
         okButton.Name = "okButton";
         okButton.UseVisualStyleBackColor = true;
         okButton.Click += new EventHandler(okButton_Click);
         // 
         // cancelButton
         // 
         cancelButton.DialogResult = DialogResult.Cancel;
         resources.ApplyResources(cancelButton, "cancelButton");
         cancelButton.Name = "cancelButton";
         cancelButton.UseVisualStyleBackColor = true;
         // 
         // groupBox
         // 
         groupBox.Controls.Add(settingsORcheckBox);
         groupBox.Controls.Add(comboLabel);
         groupBox.Controls.Add(outputLabel);
         groupBox.Controls.Add(comboTextBox);
         groupBox.Controls.Add(outputTextBox);
         groupBox.Controls.Add(inputTextBox);
         groupBox.Controls.Add(inputLabel);
         groupBox.Controls.Add(label);
         resources.ApplyResources(groupBox, "groupBox");
         groupBox.Name = "groupBox";
         groupBox.TabStop = false;
         // 
         // settingsORcheckBox
         // 
         resources.ApplyResources(settingsORcheckBox, "settingsORcheckBox");
         settingsORcheckBox.Name = "settingsORcheckBox";
         settingsORcheckBox.UseVisualStyleBackColor = true;
         // 
         // comboLabel
         // 
         resources.ApplyResources(comboLabel, "comboLabel");
         comboLabel.Name = "comboLabel";
         // 
         // outputLabel
         // 
         resources.ApplyResources(outputLabel, "outputLabel");
         outputLabel.Name = "outputLabel";
         // 
         // comboTextBox
         // 
         resources.ApplyResources(comboTextBox, "comboTextBox");
         comboTextBox.Name = "comboTextBox";
         // 
         // outputTextBox
         // 
         resources.ApplyResources(outputTextBox, "outputTextBox");
         outputTextBox.Name = "outputTextBox";
         // 
         // inputTextBox
         // 
         resources.ApplyResources(inputTextBox, "inputTextBox");
         inputTextBox.Name = "inputTextBox";
         // 
         // inputLabel
         // 
         resources.ApplyResources(inputLabel, "inputLabel");
         inputLabel.Name = "inputLabel";
         // 
         // label
         // 
         resources.ApplyResources(label, "label");
         label.Name = "label";
         // 
         // helpButton
         // 
         resources.ApplyResources(helpButton, "helpButton");
         helpButton.Name = "helpButton";
         helpButton.UseVisualStyleBackColor = true;
         helpButton.Click += new EventHandler(helpButton_Click);
         // 
         // OptionsDlg
         // 
         AcceptButton = okButton;
         resources.ApplyResources(this, "$this");
         AutoScaleMode = AutoScaleMode.Font;
         CancelButton = cancelButton;
         Controls.Add(helpButton);
         Controls.Add(groupBox);
         Controls.Add(cancelButton);
         Controls.Add(okButton);
         Controls.Add(webLinkFieldscheckBox);
         Controls.Add(textValueFieldsCheckBox);
         Controls.Add(userFieldsCheckBox);
         Controls.Add(mergeOverwriteCheckBox);
         Controls.Add(copyOverwriteCheckBox);
         Controls.Add(mergeRadioButton);
         Controls.Add(copyRadioButton);
         FormBorderStyle = FormBorderStyle.FixedDialog;
         MaximizeBox = false;
         MinimizeBox = false;
         Name = "OptionsDlg";
         ShowInTaskbar = false;
         groupBox.ResumeLayout(false);
         groupBox.PerformLayout();
         ResumeLayout(false);
         PerformLayout();
      }
      #endregion
   }
}
