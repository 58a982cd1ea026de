namespace IXVOTRA.BLL.Test
{
    partial class ACTestForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.btnVent = new System.Windows.Forms.Button();
            this.btnMeasure = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.tbLog = new System.Windows.Forms.TextBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnChart = new System.Windows.Forms.Button();
            this.labControllerInfo = new System.Windows.Forms.Label();
            this.btnManual = new System.Windows.Forms.Button();
            this.tbManualInfo = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnVent
            // 
            this.btnVent.Location = new System.Drawing.Point(29, 12);
            this.btnVent.Name = "btnVent";
            this.btnVent.Size = new System.Drawing.Size(75, 23);
            this.btnVent.TabIndex = 0;
            this.btnVent.Text = "Vent";
            this.btnVent.UseVisualStyleBackColor = true;
            this.btnVent.Click += new System.EventHandler(this.btnVent_Click);
            // 
            // btnMeasure
            // 
            this.btnMeasure.Location = new System.Drawing.Point(132, 12);
            this.btnMeasure.Name = "btnMeasure";
            this.btnMeasure.Size = new System.Drawing.Size(75, 23);
            this.btnMeasure.TabIndex = 0;
            this.btnMeasure.Text = "Measure";
            this.btnMeasure.UseVisualStyleBackColor = true;
            this.btnMeasure.Click += new System.EventHandler(this.btnMeasure_Click);
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(237, 12);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // tbLog
            // 
            this.tbLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbLog.Location = new System.Drawing.Point(12, 143);
            this.tbLog.Multiline = true;
            this.tbLog.Name = "tbLog";
            this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbLog.Size = new System.Drawing.Size(787, 345);
            this.tbLog.TabIndex = 1;
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(351, 12);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 2;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnChart
            // 
            this.btnChart.Location = new System.Drawing.Point(460, 12);
            this.btnChart.Name = "btnChart";
            this.btnChart.Size = new System.Drawing.Size(75, 23);
            this.btnChart.TabIndex = 2;
            this.btnChart.Text = "chart";
            this.btnChart.UseVisualStyleBackColor = true;
            this.btnChart.Click += new System.EventHandler(this.btnChart_Click);
            // 
            // labControllerInfo
            // 
            this.labControllerInfo.AutoSize = true;
            this.labControllerInfo.Location = new System.Drawing.Point(29, 101);
            this.labControllerInfo.Name = "labControllerInfo";
            this.labControllerInfo.Size = new System.Drawing.Size(89, 17);
            this.labControllerInfo.TabIndex = 3;
            this.labControllerInfo.Text = "ControllerInfo";
            // 
            // btnManual
            // 
            this.btnManual.Location = new System.Drawing.Point(29, 58);
            this.btnManual.Name = "btnManual";
            this.btnManual.Size = new System.Drawing.Size(75, 23);
            this.btnManual.TabIndex = 2;
            this.btnManual.Text = "manual";
            this.btnManual.UseVisualStyleBackColor = true;
            this.btnManual.Click += new System.EventHandler(this.btnManual_Click);
            // 
            // tbManualInfo
            // 
            this.tbManualInfo.Location = new System.Drawing.Point(132, 58);
            this.tbManualInfo.Name = "tbManualInfo";
            this.tbManualInfo.Size = new System.Drawing.Size(403, 23);
            this.tbManualInfo.TabIndex = 4;
            this.tbManualInfo.Text = "0, 1, 0, 0, 0, 0.2, 0";
            // 
            // ACTestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(811, 500);
            this.Controls.Add(this.tbManualInfo);
            this.Controls.Add(this.labControllerInfo);
            this.Controls.Add(this.btnManual);
            this.Controls.Add(this.btnChart);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.tbLog);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnMeasure);
            this.Controls.Add(this.btnVent);
            this.Name = "ACTestForm";
            this.Text = "ACTestForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnVent;
        private System.Windows.Forms.Button btnMeasure;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.TextBox tbLog;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnChart;
        private System.Windows.Forms.Label labControllerInfo;
        private System.Windows.Forms.Button btnManual;
        private System.Windows.Forms.TextBox tbManualInfo;
    }
}
