namespace Peldevio.Ixtavo.GUI
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	/// <summary>
	/// Dialog displaying the results of a set of rule checks.
	/// </summary>
	public sealed class TRuleResultForm : Form
	{

		#region field/property definition/accessors

		private System.Windows.Forms.TreeView	m_ruleTreeView;
		private System.Windows.Forms.GroupBox m_ruleInfoGroup;
		private System.Windows.Forms.Label m_statusLabel;
		private System.Windows.Forms.Label m_failOrWarnLabel;
		private System.Windows.Forms.Label m_moreTextLabel;
		private System.Windows.Forms.Label m_paramNameLabel;
		private System.Windows.Forms.Label m_paramValueLabel;
		private System.Windows.Forms.TextBox m_statusTextBox;
		private System.Windows.Forms.TextBox m_failOrWarnEditBox;
		private System.Windows.Forms.TextBox m_moreTextEditBox;
		private System.Windows.Forms.TextBox m_paramNameEditBox;
		private System.Windows.Forms.TextBox m_paramValueEditBox;
		private System.Windows.Forms.Button	m_detailsBtn;
		private System.Windows.Forms.Label m_continueLabel;
		private System.Windows.Forms.Button	m_yesBtn;
		private System.Windows.Forms.Button	m_noBtn;
		private System.Windows.Forms.Button	m_okBtn;
		private System.Windows.Forms.Label	m_simpleMessage;
		private System.Windows.Forms.PictureBox m_picBox;
		private System.Drawing.Icon m_simpleIcon;

		private System.Collections.ArrayList m_ruleList = null;
		private bool m_advancedDetails = false;
		private int m_formDefaultHeight;

		/// <summary>
		/// Resulting status from all rules within the form (Passed, Failed or Warning)
		/// </summary>
		public TRuleResult.ResultType OverallStatus
		{
			// Only the top-level results are consulted; embedded rules do not affect this. An
			// empty list gives Passed.
			get
			{ 
				TRuleResult.ResultType retVal = TRuleResult.ResultType.Pass;

				foreach(TRuleResult rr in m_ruleList)
				{
					switch(rr.Result)
					{
						// Any Failed result ends the scan at once. A Warning is only remembered,
						// so a later Failed still wins.
						case TRuleResult.ResultType.Fail:
						{
							return TRuleResult.ResultType.Fail;
						}

						case TRuleResult.ResultType.Warn:
						{
							retVal = TRuleResult.ResultType.Warn;
							continue;
						}
					}
				}

				return retVal;
			}
		}
		

		/// <summary>
		/// Retrieves the first failed rule
		/// </summary>
		public string FirstFailure
		{
			get
			{
				foreach(TRuleResult rr in m_ruleList)
				{
					// Rules are searched depth-first, with each node checked before its children.
					// The first match across the list is the one reported.
					TRuleResult failedRR = GetFirstFailRule(rr);

					if(failedRR != null)
					{
						// The text is returned only when the Fail flag agrees with the Failed
						// result. Otherwise the scan moves on, and an empty string means none was
						// found.
						if(failedRR.Fail == true)
							return failedRR.FailReason;
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Retrieves the first warned reason
		/// </summary>
		public string FirstWarning
		{
			get
			{
				foreach(TRuleResult rr in m_ruleList)
				{
					TRuleResult warnRR = GetFirstWarnRule(rr);						
					if(warnRR != null)
					{
						if(warnRR.Warn == true)
							return warnRR.WarnReason;
					}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Helper function to retrieve the first rulel that failed
		/// </summary>
		/// <param name="rule">The type of TRuleResult to explore</param>
		/// <returns></returns>
		private TRuleResult GetFirstFailRule(TRuleResult rule)
		{
			return GetFirstRuleOfType(rule, TRuleResult.ResultType.Fail);
		}

		/// <summary>
		/// Helper function to retrieve the first rule that raised a warning
		/// </summary>
		/// <param name="rule">The type of TRuleResult to explore</param>
		/// <returns></returns>
		private TRuleResult GetFirstWarnRule(TRuleResult rule)
		{
			return GetFirstRuleOfType(rule, TRuleResult.ResultType.Warn);
		}

		/// <summary>
		/// Helper function to retrieve the first rule of a certain type from either
		/// a single rule passed in or from within the embedded rules (if any are available)
		/// </summary>
		/// <param name="rule">Rule to analyse</param>
		/// <param name="resType">The resulting type of the rule</param>
		/// <returns></returns>
		private TRuleResult GetFirstRuleOfType(TRuleResult rule, TRuleResult.ResultType resType)
		{
			// A rule that matches is returned before its embedded rules are looked at. A parent
			// therefore hides any matching children.
			if(rule.Result == resType)
				return rule;

			if(rule.EmbeddedRules != null)
			{
				foreach(TRuleResult rr in rule.EmbeddedRules)
				{
					TRuleResult result = GetFirstRuleOfType(rr, resType);
					if(result != null && result.Result == resType)
						return result;
				}
			}

			return null;
		}


		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Construction/Destructor

		private TRuleResultForm()
		{
		}

		private TRuleResultForm(string title, System.Collections.ArrayList ruleList)
		{
			InitializeComponent();

			this.Text = title;		

			// This runs before m_ruleList is set, because ResetControls only clears text boxes.
			ResetControls();

			// This must be assigned before PopulateTreeView and OverallStatus, which both read the
			// list.
			m_ruleList = ruleList;

			PopulateTreeView();
			// The designer height is captured here, before DisplaySimpleDetail shrinks the client
			// area to 200. "More >>" restores this stored height.
			StoreAdvancedDetailSettings();
			DisplaySimpleDetail();
			// The message must be built before the icon, since DisplaySimpleMessage chooses
			// m_simpleIcon. DisplaySimpleIcon does nothing while that icon is null.
			DisplaySimpleMessage(true);
			DisplaySimpleIcon(true);
			DisplayButtons();
		}

		#endregion

		#region helper methods

		/// <summary>
		/// Helper function to add all the TRuleResult objects into the treeView
		/// </summary>
		private void PopulateTreeView()
		{
			m_ruleTreeView.BeginUpdate();
			m_ruleTreeView.Nodes.Clear();

			foreach(TRuleResult rr in m_ruleList)
			{
				System.Windows.Forms.TreeNode tn = new TreeNode("RuleID:" + rr.RuleId + "-" + rr.RuleName);
				m_ruleTreeView.Nodes.Add(tn);

				AddChildNodes(rr, tn);				
			}

			// This needs at least one rule in the list; an empty list throws here. Display
			// constructs the form before it checks for Passed, so that path needs a rule too.
			m_ruleTreeView.Nodes[0].Expand();
			// No node is selected here, and AfterSelect ignores non-user selections, so the first
			// root's details are filled in directly.
			DisplayNodeInfo(m_ruleTreeView.Nodes[0]);
			m_ruleTreeView.EndUpdate();

		}

		/// <summary>
		/// Helper function to add child nodes (TRuleResult) to the TreeView
		/// </summary>
		/// <param name="rr">The rule result object</param>
		/// <param name="tn">The TreeNode object</param>
		private void AddChildNodes(TRuleResult rr, System.Windows.Forms.TreeNode tn)
		{
			if(rr.EmbeddedRules != null && rr.EmbeddedRules.Count > 0)
			{			
				foreach(TRuleResult rr2 in rr.EmbeddedRules)
				{
					System.Windows.Forms.TreeNode tn2 = new TreeNode("RuleID:" + rr2.RuleId + "-" + rr2.RuleName);
					tn.Nodes.Add(tn2);

					AddChildNodes(rr2, tn2);
				}
			}
		}

		/// <summary>
		/// Resets all controls to their initial values
		/// </summary>
		private void ResetControls()
		{
			m_failOrWarnLabel.Text = "Fail/Warn Reason :";

			m_paramNameEditBox.Text = string.Empty;
			m_paramValueEditBox.Text = string.Empty;
			m_moreTextEditBox.Text = string.Empty;
			m_statusTextBox.Text = string.Empty;
			m_failOrWarnEditBox.Text = string.Empty;

		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_ruleTreeView = new System.Windows.Forms.TreeView();
			this.m_ruleInfoGroup = new System.Windows.Forms.GroupBox();
			this.m_paramValueEditBox = new System.Windows.Forms.TextBox();
			this.m_paramNameEditBox = new System.Windows.Forms.TextBox();
			this.m_moreTextEditBox = new System.Windows.Forms.TextBox();
			this.m_failOrWarnEditBox = new System.Windows.Forms.TextBox();
			this.m_statusTextBox = new System.Windows.Forms.TextBox();
			this.m_paramValueLabel = new System.Windows.Forms.Label();
			this.m_paramNameLabel = new System.Windows.Forms.Label();
			this.m_failOrWarnLabel = new System.Windows.Forms.Label();
			this.m_statusLabel = new System.Windows.Forms.Label();
			this.m_moreTextLabel = new System.Windows.Forms.Label();
			this.m_detailsBtn = new System.Windows.Forms.Button();
			this.m_continueLabel = new System.Windows.Forms.Label();
			this.m_ruleInfoGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_ruleTreeView
			// 
			this.m_ruleTreeView.HideSelection = false;
			this.m_ruleTreeView.ImageIndex = -1;
			this.m_ruleTreeView.Location = new System.Drawing.Point(24, 16);
			this.m_ruleTreeView.Name = "m_ruleTreeView";
			this.m_ruleTreeView.SelectedImageIndex = -1;
			this.m_ruleTreeView.Size = new System.Drawing.Size(424, 120);
			this.m_ruleTreeView.TabIndex = 9;
			this.m_ruleTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_ruleTreeView_AfterSelect);
			// 
			// m_ruleInfoGroup
			// 
			this.m_ruleInfoGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.m_paramValueEditBox,
																						   this.m_paramNameEditBox,
																						   this.m_moreTextEditBox,
																						   this.m_failOrWarnEditBox,
																						   this.m_statusTextBox,
																						   this.m_paramValueLabel,
																						   this.m_paramNameLabel,
																						   this.m_failOrWarnLabel,
																						   this.m_statusLabel,
																						   this.m_moreTextLabel});
			this.m_ruleInfoGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_ruleInfoGroup.Location = new System.Drawing.Point(24, 200);
			this.m_ruleInfoGroup.Name = "m_ruleInfoGroup";
			this.m_ruleInfoGroup.Size = new System.Drawing.Size(424, 200);
			this.m_ruleInfoGroup.TabIndex = 1;
			this.m_ruleInfoGroup.TabStop = false;
			// 
			// m_paramValueEditBox
			// 
			this.m_paramValueEditBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_paramValueEditBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_paramValueEditBox.Location = new System.Drawing.Point(136, 160);
			this.m_paramValueEditBox.Name = "m_paramValueEditBox";
			this.m_paramValueEditBox.ReadOnly = true;
			this.m_paramValueEditBox.Size = new System.Drawing.Size(272, 20);
			this.m_paramValueEditBox.TabIndex = 9;
			this.m_paramValueEditBox.TabStop = false;
			this.m_paramValueEditBox.Text = "";
			// 
			// m_paramNameEditBox
			// 
			this.m_paramNameEditBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_paramNameEditBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_paramNameEditBox.Location = new System.Drawing.Point(136, 126);
			this.m_paramNameEditBox.Name = "m_paramNameEditBox";
			this.m_paramNameEditBox.ReadOnly = true;
			this.m_paramNameEditBox.Size = new System.Drawing.Size(272, 20);
			this.m_paramNameEditBox.TabIndex = 8;
			this.m_paramNameEditBox.TabStop = false;
			this.m_paramNameEditBox.Text = "";
			// 
			// m_moreTextEditBox
			// 
			this.m_moreTextEditBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_moreTextEditBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_moreTextEditBox.Location = new System.Drawing.Point(136, 92);
			this.m_moreTextEditBox.Name = "m_moreTextEditBox";
			this.m_moreTextEditBox.ReadOnly = true;
			this.m_moreTextEditBox.Size = new System.Drawing.Size(272, 20);
			this.m_moreTextEditBox.TabIndex = 7;
			this.m_moreTextEditBox.TabStop = false;
			this.m_moreTextEditBox.Text = "";
			// 
			// m_failOrWarnEditBox
			// 
			this.m_failOrWarnEditBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_failOrWarnEditBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_failOrWarnEditBox.Location = new System.Drawing.Point(136, 24);
			this.m_failOrWarnEditBox.Name = "m_failOrWarnEditBox";
			this.m_failOrWarnEditBox.ReadOnly = true;
			this.m_failOrWarnEditBox.Size = new System.Drawing.Size(272, 20);
			this.m_failOrWarnEditBox.TabIndex = 6;
			this.m_failOrWarnEditBox.TabStop = false;
			this.m_failOrWarnEditBox.Text = "";
			// 
			// m_statusTextBox
			// 
			this.m_statusTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_statusTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_statusTextBox.Location = new System.Drawing.Point(136, 58);
			this.m_statusTextBox.Name = "m_statusTextBox";
			this.m_statusTextBox.ReadOnly = true;
			this.m_statusTextBox.Size = new System.Drawing.Size(272, 20);
			this.m_statusTextBox.TabIndex = 5;
			this.m_statusTextBox.TabStop = false;
			this.m_statusTextBox.Text = "";
			// 
			// m_paramValueLabel
			// 
			this.m_paramValueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_paramValueLabel.Location = new System.Drawing.Point(16, 159);
			this.m_paramValueLabel.Name = "m_paramValueLabel";
			this.m_paramValueLabel.Size = new System.Drawing.Size(104, 23);
			this.m_paramValueLabel.TabIndex = 4;
			this.m_paramValueLabel.Text = "Parameter Value :";
			this.m_paramValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_paramNameLabel
			// 
			this.m_paramNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_paramNameLabel.Location = new System.Drawing.Point(16, 125);
			this.m_paramNameLabel.Name = "m_paramNameLabel";
			this.m_paramNameLabel.Size = new System.Drawing.Size(104, 23);
			this.m_paramNameLabel.TabIndex = 3;
			this.m_paramNameLabel.Text = "Parameter Name :";
			this.m_paramNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_failOrWarnLabel
			// 
			this.m_failOrWarnLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_failOrWarnLabel.Location = new System.Drawing.Point(8, 23);
			this.m_failOrWarnLabel.Name = "m_failOrWarnLabel";
			this.m_failOrWarnLabel.Size = new System.Drawing.Size(112, 23);
			this.m_failOrWarnLabel.TabIndex = 1;
			this.m_failOrWarnLabel.Text = "Fail/Warn Reason :";
			this.m_failOrWarnLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_statusLabel
			// 
			this.m_statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_statusLabel.Location = new System.Drawing.Point(72, 57);
			this.m_statusLabel.Name = "m_statusLabel";
			this.m_statusLabel.Size = new System.Drawing.Size(48, 23);
			this.m_statusLabel.TabIndex = 0;
			this.m_statusLabel.Text = "Status :";
			this.m_statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_moreTextLabel
			// 
			this.m_moreTextLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_moreTextLabel.Location = new System.Drawing.Point(56, 91);
			this.m_moreTextLabel.Name = "m_moreTextLabel";
			this.m_moreTextLabel.Size = new System.Drawing.Size(64, 23);
			this.m_moreTextLabel.TabIndex = 2;
			this.m_moreTextLabel.Text = "More Text :";
			this.m_moreTextLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_detailsBtn
			// 
			this.m_detailsBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_detailsBtn.Location = new System.Drawing.Point(376, 144);
			this.m_detailsBtn.Name = "m_detailsBtn";
			this.m_detailsBtn.TabIndex = 10;
			this.m_detailsBtn.Text = "More >>";
			this.m_detailsBtn.Click += new System.EventHandler(this.m_detailsBtn_Click);
			// 
			// m_continueLabel
			// 
			this.m_continueLabel.Location = new System.Drawing.Point(60, 408);
			this.m_continueLabel.Name = "m_continueLabel";
			this.m_continueLabel.Size = new System.Drawing.Size(352, 23);
			this.m_continueLabel.TabIndex = 3;
			this.m_continueLabel.Text = "Do you wish to continue?";
			this.m_continueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.m_continueLabel.Visible = false;
			// 
			// TRuleResultForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(472, 477);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_continueLabel,
																		  this.m_detailsBtn,
																		  this.m_ruleInfoGroup,
																		  this.m_ruleTreeView});
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TRuleResultForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TRuleResultForm";
			this.m_ruleInfoGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Public static method to display the TRuleResultForm from a passed in ArrayList of TRuleResults
		/// </summary>
		/// <param name="parent">Parent control</param>
		/// <param name="title">Title of the form</param>
		/// <param name="resultList">ArrayList of TRuleResult</param>
		/// <returns>Returns true if all rules passed or the dialog returns yes, false otherwise</returns>
		public static bool Display(System.Windows.Forms.Control parent, string title, System.Collections.ArrayList resultList)
		{
			TRuleResultForm form = new TRuleResultForm(title, resultList);

			// A passing set never shows the dialog and returns true.
			if(form.OverallStatus == TRuleResult.ResultType.Pass)
				return true;

			System.Windows.Forms.DialogResult dlgRes = form.ShowDialog(parent);
			switch(dlgRes)
			{
				// Only Yes continues. OK, No and any other result, such as Cancel or None, all
				// return false.
				case DialogResult.Yes: return true;
				case DialogResult.No: return false;
				case DialogResult.OK: return false;
			}

			return false;
		}

		/// <summary>
		/// Public static method to display the TRuleResultForm from a passed in ArrayList of TRuleResults
		/// </summary>
		/// <param name="title">Title of the form</param>
		/// <param name="resultList">ArrayList of TRuleResult</param>
		/// <returns>Returns true if all rules passed or the dialog returns yes, false otherwise</returns>
		public static bool Display(string title, System.Collections.ArrayList resultList)
		{
			return Display(null, title, resultList);
		}

		/// <summary>
		/// Public static method to display the TRuleResultForm from a passed in TRuleResult
		/// </summary>
		/// <param name="title">Title of the form</param>
		/// <param name="rr">single TRuleResult</param>
		/// <returns>Returns true if all rules passed or the dialog returns yes, false otherwise</returns>
		public static bool Display(string title, TRuleResult rr)
		{
			System.Collections.ArrayList arrRR = new System.Collections.ArrayList();
			arrRR.Add(rr);

			return Display(null, title, arrRR);
		}


		/// <summary>
		/// Public static method to display the TRuleResultForm from a passed in TRuleResult
		/// </summary>
		/// <param name="parent">Parent control</param>
		/// <param name="title">Title of the form</param>
		/// <param name="rr">single TRuleResult</param>
		/// <returns>Returns true if all rules passed or the dialog returns yes, false otherwise</returns>
		public static bool Display(System.Windows.Forms.Control parent, string title, TRuleResult rr)
		{
			System.Collections.ArrayList arrRR = new System.Collections.ArrayList();
			arrRR.Add(rr);

			return Display(parent, title, arrRR);
		}
		
		#region Form Agnostic functions

		/// <summary>
		/// Locates the TRuleResult object from the treeNode text
		/// </summary>
		/// <param name="ruleName">The name of the treeNode</param>
		/// <returns></returns>
		private TRuleResult GetRuleResultObject(string ruleName)
		{
			string srch = "RuleId:";
			int startPos = ruleName.IndexOf(srch) + srch.Length + 1;
			int endPos = ruleName.IndexOf("-");

			uint ruleId = Convert.ToUInt32(ruleName.Substring(startPos, endPos - startPos));

			// The first rule with the id wins, searching depth-first. Duplicate RuleIds therefore
			// always resolve to the earliest one.
			foreach(TRuleResult rr in m_ruleList)
			{
				if(rr.RuleId == ruleId) return rr;

				TRuleResult tmp = LocateRuleResult(rr, ruleId);
				if(tmp != null) return tmp;
			}

			return null;
		}	

		/// <summary>
		/// A recursive search to locate a particular TRuleResult object
		/// </summary>
		/// <param name="parentRule">The parent rule</param>
		/// <param name="ruleId">Desired ruleId</param>
		/// <returns>The target TRuleResult if successful, null if not</returns>
		private TRuleResult LocateRuleResult(TRuleResult parentRule, uint ruleId)
		{
			if(parentRule.EmbeddedRules == null || parentRule.EmbeddedRules.Count == 0)
				return null;

			foreach(TRuleResult rr in parentRule.EmbeddedRules)
			{
				if(rr.RuleId == ruleId) return rr;
				
				TRuleResult tmp;
				tmp = LocateRuleResult(rr, ruleId);
				
				if(tmp != null)
					return tmp;
			}

			return null;
		}

		#endregion

		#region treeView events

		/// <summary>
		/// Helper function to update the form with the rule information 
		/// depending on what node is selected
		/// </summary>
		/// <param name="tn">The treeNode that contains the rule information</param>
		private void DisplayNodeInfo(TreeNode tn)
		{
			ResetControls();

			TRuleResult rr = GetRuleResultObject(tn.Text);
			if(rr == null)
			{
				System.Windows.Forms.MessageBox.Show(this, "Unable to retrieve rule result object - Closing Rule Result Form", "Rule Result Form Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				this.DialogResult = System.Windows.Forms.DialogResult.None;
				this.Close();
				return;
			}

			string failOrWarnReasonText = String.Empty;
			// This sets only the caption. The status text below follows the Fail and Warn flags
			// instead.
			switch(rr.Result)
			{
				case TRuleResult.ResultType.Fail:
				{
					failOrWarnReasonText = "Fail Reason :";
					break;
				}
				case TRuleResult.ResultType.Warn:
				{
					failOrWarnReasonText = "Warn Reason :";
					break;
				}
				case TRuleResult.ResultType.Pass:
				{
					failOrWarnReasonText = "Fail/Warn Reason :";
					break;
				}
			}

			m_moreTextEditBox.Text = rr.MoreText;
			m_ruleInfoGroup.Text = rr.RuleName;

			// Fail is checked before Warn, so a result with both flags shows as Failure.
			if(rr.Fail)
			{
				m_statusTextBox.Text = "Failure";
				m_failOrWarnEditBox.Text = rr.FailReason;
			}
			else if(rr.Warn)
			{
				m_statusTextBox.Text = "Warning";
				m_failOrWarnEditBox.Text = rr.WarnReason;
			}
			else
			{
				m_statusTextBox.Text = "Passed";
				// A passed rule leaves the reason caption and the parameter boxes as ResetControls
				// left them.
				return;
			}

			m_failOrWarnLabel.Text = failOrWarnReasonText;
			m_paramNameEditBox.Text = rr.ParameterName;
			m_paramValueEditBox.Text = rr.ParameterValue;
		}


		/// <summary>
		/// Treeview: selection of a treeview node event
		/// </summary>
		private void m_ruleTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Only selections made by the user update the rule information
			if(e.Action != TreeViewAction.Unknown)
				DisplayNodeInfo(e.Node);
		}

		#endregion

		private void m_detailsBtn_Click(object sender, System.EventArgs e)
		{
			if(m_advancedDetails)
			{
				m_advancedDetails = false;
				m_detailsBtn.Text = "More >>";
				DisplaySimpleDetail();
				return;
			}

			m_advancedDetails = true;
			m_detailsBtn.Text = "<< Less";
			DisplayAdvancedDetail();			
		}

		/// <summary>
		/// Stores the advanced detail size so we can expand when user requires it
		/// </summary>
		private void StoreAdvancedDetailSettings()
		{
			// This is the outer Height, not ClientSize, and DisplayAdvancedDetail restores it
			// through Height as well.
			m_formDefaultHeight = this.Height;
		}


		/// <summary>
		/// Helper function to collapse the form to the normal size
		/// </summary>
		private void DisplaySimpleDetail()
		{		
			ToggleAdvancedDetails(false);
			// Buttons are placed against the client bottom, so DisplayButtons must come after the
			// resize.
			this.ClientSize = new Size(this.ClientSize.Width, 200);
			DisplayButtons();

			DisplaySimpleMessage(true);
			DisplaySimpleIcon(true);
			LocateDetailsButton();
		}

		/// <summary>
		/// Helper function to expand the form to the stored size
		/// </summary>
		private void DisplayAdvancedDetail()
		{
			ToggleAdvancedDetails(true);
			// DisplayButtons runs after this so the buttons move to the new bottom edge.
			this.Height = m_formDefaultHeight;

			DisplaySimpleMessage(false);
			DisplaySimpleIcon(false);
			DisplayButtons();
		}

		/// <summary>
		/// Helper function to collapse or expand the form depending on the value of the parameter passed in
		/// </summary>
		/// <param name="advancedMode"></param>
		private void ToggleAdvancedDetails(bool advancedMode)
		{
			m_ruleInfoGroup.Visible = advancedMode;
			m_ruleTreeView.Visible = advancedMode;
		}

		/// <summary>
		/// Displays the more simple message
		/// </summary>
		private void DisplaySimpleMessage(bool display)
		{
			if(m_simpleMessage == null)
			{
				// The message, its icon and its position are fixed on the first call. Later calls
				// only toggle visibility.
				m_simpleMessage = new Label();
			
				string message = "Rule passed";

				if(this.OverallStatus == TRuleResult.ResultType.Fail)
				{
					message = this.FirstFailure;
					m_simpleIcon = System.Drawing.SystemIcons.Error;
				}
				else if(this.OverallStatus == TRuleResult.ResultType.Warn)
				{
					message = this.FirstWarning;
					m_simpleIcon = System.Drawing.SystemIcons.Warning;
				}
				else
				{
					m_simpleIcon = System.Drawing.SystemIcons.Information;
				}

				m_simpleMessage.Text = message;

				// Example: with a client width of 472 the label is 354 wide, so left = (472 - 354)
				// / 2 = 59.
				m_simpleMessage.Width = (int)(this.ClientRectangle.Width * .75);
				m_simpleMessage.Height *= 2;

				int left = (this.ClientRectangle.Width - m_simpleMessage.Width) / 2;
				// On the first call the details button is still at its designer top of 144. With a
				// label height of 23 doubled to 46, top = ((144 - 46) / 2) - 23 = 26.
				int top = ((m_detailsBtn.Top - m_simpleMessage.Height) / 2) - (m_simpleMessage.Height / 2);
				m_simpleMessage.Location = new Point(left, top);
				
				m_simpleMessage.TextAlign = ContentAlignment.MiddleCenter;
				m_simpleMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, FontStyle.Bold, GraphicsUnit.Point, ((System.Byte)(0)));
			
				this.Controls.Add(m_simpleMessage);
			}

			m_simpleMessage.Visible = display;
		}

		private void DisplaySimpleIcon(bool display)
		{
			if(m_simpleIcon == null) return;

			if(m_picBox == null)
			{
				m_picBox = new PictureBox();
				// The picture box is sized to the icon, and the icon is converted to a bitmap once
				// when the box is created.
				m_picBox.ClientSize = m_simpleIcon.Size;
				this.Controls.Add(m_picBox);

				Image img = m_simpleIcon.ToBitmap();
				m_picBox.Image = img;

				m_picBox.Location = new Point(10, 10);
			}

			m_picBox.Visible = display;
		}

		/// <summary>
		/// Helper function to display either an OK button or a YES and NO button
		/// base on the result type of the rule
		/// </summary>
		private void DisplayButtons()
		{
			// This runs on every toggle between simple and advanced views, so the old buttons are
			// taken off the form before new ones are placed for the current client height.
			if(m_yesBtn != null) this.Controls.Remove(m_yesBtn);
			if(m_noBtn != null) this.Controls.Remove(m_noBtn);
			if(m_okBtn != null) this.Controls.Remove(m_okBtn);

			// Only a Warning asks whether to continue. Failed and Passed both get a single OK.
			if(this.OverallStatus == TRuleResult.ResultType.Warn)
			{
				m_yesBtn = new Button();
				m_yesBtn.Text = "YES";
				m_yesBtn.DialogResult = System.Windows.Forms.DialogResult.Yes;
				m_yesBtn.TabIndex = 1;

				m_noBtn = new Button();
				m_noBtn.Text = "NO";
				m_noBtn.DialogResult = System.Windows.Forms.DialogResult.No;
				// No takes the first tab stop and the focus, so the keyboard default on a warning
				// is not to continue.
				m_noBtn.TabIndex = 0;

				// Example: with two 75-wide buttons and a 5 gap the row is 155 wide, so on a 472
				// client width Yes starts at (472 - 155) / 2 = 158.
				int perfectLength = m_yesBtn.Width + 5 + m_noBtn.Width;

				m_yesBtn.Location = new Point((this.ClientRectangle.Width - perfectLength) / 2, this.ClientRectangle.Bottom - m_yesBtn.Height - 5);
				m_noBtn.Location = new Point(m_yesBtn.Location.X + m_yesBtn.Width + 5, m_yesBtn.Location.Y);

				this.Controls.AddRange(new System.Windows.Forms.Control[] { m_yesBtn, m_noBtn });
				// This reads m_yesBtn.Top, so it has to run after the Yes button is positioned.
				DisplayContinueMessage(true);

				m_noBtn.Focus();
			}
			else
			{
				m_okBtn = new Button();
				m_okBtn.Text = "OK";
				m_okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
				m_okBtn.Location = new Point((this.ClientRectangle.Width - m_okBtn.Width) / 2, this.ClientRectangle.Bottom - m_okBtn.Height - 5);

				this.Controls.Add(m_okBtn);
				DisplayContinueMessage(false);
				m_okBtn.TabIndex = 0;
				m_okBtn.Focus();
			}
		}

		/// <summary>
		/// Helper function to either display or hide the question whether to continue
		/// </summary>
		/// <param name="display">display parameter (true to display, false to hide)</param>
		private void DisplayContinueMessage(bool display)
		{
			if(display)
			{
				// This puts the question 5 pixels above the Yes/No row.
				int yPos = m_yesBtn.Top - 5 - m_continueLabel.Height;
				m_continueLabel.Location = new Point(m_continueLabel.Location.X, yPos);
			}

			m_continueLabel.Visible = display;
		}

		/// <summary>
		/// Helper function to align the details button with the dialog buttons
		/// </summary>
		private void LocateDetailsButton()
		{
			// The details button is aligned with the dialog buttons only in the simple view. It
			// returns early if no button exists yet.
			if(m_advancedDetails == false)
			{
				int yPos = 0;
				
				if(m_yesBtn != null)
					yPos = m_yesBtn.Location.Y;
				else if(m_okBtn != null)
					yPos = m_okBtn.Location.Y;
				else
					return;
			
				m_detailsBtn.Location = new Point(m_detailsBtn.Location.X, yPos);
			}
		}
	}
}
