/*
 * A test window that plots lists of ValueSample points and exports them to an Excel file. Each
 * list becomes one line series of Tick against SampleValue. The mouse wheel zooms both axes. The
 * export button flattens every list into one two-column table on a background task and writes it
 * through ExportExcel as text cells.
 */
using IXVOTRA.BLL.Controller.Board;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Obdalio.Log;

namespace IXVOTRA.BLL.Test
{
    public class ACTestChart : Form
    {
        /// <summary>
        /// One inner list per plotted series; the same lists feed the export.
        /// </summary>
        List<List<ValueSample>> samples;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart;
        private Button btnExport;
        private System.ComponentModel.IContainer components = null;

        public ACTestChart(List<List<ValueSample>> list)
        {
            InitializeComponent();
            samples = list;

            // The chart is added after the designer's button, so it sits behind the button in
            // z-order and the Export button stays visible over the filled chart.
            chart = new System.Windows.Forms.DataVisualization.Charting.Chart() { Dock = DockStyle.Fill, BackColor = Color.White };
            var ca = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            chart.ChartAreas.Add(ca);
            if (samples?.Count > 0)
            {
                for (int i = 0; i < samples.Count; i++)
                {
                    // Series are named by position: the first list becomes Series0.
                    var series = new System.Windows.Forms.DataVisualization.Charting.Series($"Series{i}") { ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line };
                    foreach (var item in samples[i])
                    {
                        series.Points.AddXY(item.Tick, item.SampleValue);
                    }
                    chart.Series.Add(series);
                }
            }

            ca.AxisX.ScaleView.Zoomable = true;
            ca.AxisY.ScaleView.Zoomable = true;
            ca.CursorX.IsUserEnabled = true;
            ca.CursorX.IsUserSelectionEnabled = true;
            ca.CursorY.IsUserEnabled = true;
            ca.CursorY.IsUserSelectionEnabled = true;
            chart.MouseWheel += Chart_MouseWheel;
            Controls.Add(chart);
        }
        /// <summary>
        /// Wheel up trims 10% of the visible range from each side of both axes; a view of 0 to 100
        /// becomes 10 to 90, then 18 to 82. Wheel down undoes one zoom step on each axis.
        /// </summary>
        private void Chart_MouseWheel(object sender, MouseEventArgs e)
        {
            var c = sender as System.Windows.Forms.DataVisualization.Charting.Chart;
            if (c != null)
            {
                var chartArea = c.ChartAreas[0];
                var minx = chartArea.AxisX.ScaleView.ViewMinimum;
                var maxx = chartArea.AxisX.ScaleView.ViewMaximum;
                var miny = chartArea.AxisY.ScaleView.ViewMinimum;
                var maxy = chartArea.AxisY.ScaleView.ViewMaximum;
                var zx = (maxx - minx) * 0.1;
                var zy = (maxy - miny) * 0.1;
                if (e.Delta > 0)
                {
                    chartArea.AxisX.ScaleView.Zoom(minx + zx, maxx - zx);
                    chartArea.AxisY.ScaleView.Zoom(miny + zy, maxy - zy);
                }
                else
                {
                    chartArea.AxisX.ScaleView.ZoomReset();
                    chartArea.AxisY.ScaleView.ZoomReset();
                }
            }
        }
        private void btnExport_Click(object sender, EventArgs e)
        {
            // The file name is the current time to the second, under an Export folder beside the
            // executable; ExportExcel creates that folder if needed.
            ExportStart(AppDomain.CurrentDomain.BaseDirectory + "/Export/" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx");
        }
        /// <summary>
        /// Rows from every list are appended in order into one Tick/Value table, so list boundaries
        /// are not kept in the file. An empty sample list returns without writing, and failures are
        /// shown in a message box.
        /// </summary>
        void ExportStart(string fileName)
        {
            Task.Run(() =>
            {
                try
                {
                    try
                    {
                        if (samples?.Count < 1)
                        {
                            return;
                        }

                        DataTable dt = new DataTable();
                        dt.TableName = "ACTest";
                        //add columns
                        dt.Columns.Add("Tick", typeof(string));
                        dt.Columns.Add("Value", typeof(string));

                        int done = 0;
                        int total = samples.Count;

                        foreach (var list in samples)
                        {
                            foreach (var item in list)
                            {
                                //add rows
                                var dr = dt.NewRow();
                                dr[0] = item.Tick;
                                dr[1] = item.SampleValue;
                                dt.Rows.Add(dr);

                                done++;

                            }
                        }
                        //save file 
                        ExportExcel(dt, fileName);
                        //success hint
                        MessageBox.Show("导出完成！");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("导出失败 " + ex.Message);
                    }
                }
                finally
                {
                }
            });
        }
        /// <summary>
        /// Writes the table to one sheet named after TableName: row 0 holds the column captions and
        /// data starts at row 1. Every cell is stored as a string with the "@" text format.
        /// </summary>
        public void ExportExcel(System.Data.DataTable dt, string filepath)
        {
            try
            {
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(filepath)))
                {
                    if (!Directory.Exists(Path.GetDirectoryName(filepath)))
                    {
                        System.IO.Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                    }
                }
                NPOI.SS.UserModel.IWorkbook book = new NPOI.XSSF.UserModel.XSSFWorkbook();

                NPOI.SS.UserModel.ISheet sheet = book.CreateSheet(dt.TableName);
                //每列最大宽度处理
                Dictionary<int, int> dicGlobalColumnWidth = new Dictionary<int, int>();
                //第一个行为表头
                NPOI.SS.UserModel.IRow row = sheet.CreateRow(0);
                NPOI.SS.UserModel.ICell cell = null;
                //文本格式
                NPOI.SS.UserModel.ICellStyle style = book.CreateCellStyle();

                NPOI.SS.UserModel.IDataFormat format = book.CreateDataFormat();

                style.DataFormat = format.GetFormat("@");
                //先按列头宽度定义
                int columnIndex = 0;
                foreach (System.Data.DataColumn item in dt.Columns)
                {
                    row.CreateCell(item.Ordinal).SetCellValue(item.Caption);
                    row.Cells[item.Ordinal].CellStyle = style;

                    // Column widths are in 1/256 of a character: a 4-byte caption such as "Tick"
                    // gives 4 × 256 + 200 = 1224.
                    dicGlobalColumnWidth.Add(columnIndex, (System.Text.Encoding.Default.GetBytes(row.Cells[item.Ordinal].StringCellValue)).Length * 256 + 200);
                    columnIndex++;
                }

                //添加数据行 从2行开始
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    NPOI.SS.UserModel.IRow dataRow = sheet.CreateRow(i + 1);
                    //添加单元格
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        cell = dataRow.CreateCell(j);
                        cell.SetCellValue(dt.Rows[i][j].ToString());

                        cell.CellStyle = style;

                        //记录最大宽度
                        int cellLength = (System.Text.Encoding.Default.GetBytes(cell.StringCellValue)).Length * 256 + 200;
                        // Data cell widths are capped at 15000, and each column keeps the widest
                        // value seen, header included.
                        cellLength = cellLength > 15000 ? 15000 : cellLength;//限制最大值，如数据异常情况下，可能会出现非常大的计算值
                        if (dicGlobalColumnWidth[j] < cellLength)
                        {
                            dicGlobalColumnWidth[j] = cellLength;
                        }
                    }
                }

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    sheet.SetColumnWidth(j, dicGlobalColumnWidth[j]);
                }
                // FileMode.Create overwrites an existing file of the same name.
                using (System.IO.FileStream stream = new System.IO.FileStream(filepath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
                {
                    book.Write(stream, false);
                }
                book.Close();
                sheet = null;
                book = null;
            }
            catch (System.Exception ex2)
            {
                throw ex2;
            }
        }

        /// <summary>
        /// Standard designer disposal of the components container, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the Export button is anchored top-right so it stays in that corner when
        /// the 800×450 window is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnExport = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.Location = new System.Drawing.Point(709, 12);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(75, 23);
            this.btnExport.TabIndex = 0;
            this.btnExport.Text = "Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // ACTestChart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.btnExport);
            this.Name = "ACTestChart";
            this.Text = "ACTestChart";
            this.ResumeLayout(false);
        }
    }
}
