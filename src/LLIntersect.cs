// 此模块所做参数如下：
// 1.线线起点终点
// 2.计算线线距离
// 3.计算两条线的夹角（角度deg/弧长rad）
// 4.计算第一边角；第二边角；

using HalconDotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// Builds a result from two line segments: their crossing point, the angle between them, each
    /// line's own angle, and the shortest distance between the segments. The constructor and
    /// ExeModule both go through Getimage, which uses the three link strings to fetch an image and
    /// two QLine values from the upstream Cthread, turns each line into a green XLD contour, and
    /// stores each line's angle in degrees. ExeModule then asks HALCON for the crossing point and
    /// angle, draws a red cross, and publishes the values in three forms: as named outputs, as a
    /// CommonResult under the module name in the cell's ResultsDic, and as an XYU entry in
    /// L_result. Line X values are passed to HALCON as rows and Y values as columns throughout.
    /// </summary>
    [Category("模块列表"), DisplayName("线线构建"), Serializable]
    public class LLIntersect : ToolBase
    {

        #region 变量声明

        #region 输入
        /// <summary>
        /// Filled by Getimage from the upstream outputs named by Linkstring2 and Linkstring3;
        /// ExeModule reads them only after Getimage has succeeded with all three link strings set.
        /// </summary>
        internal QLine inputLine1;
        internal QLine inputLine2;
        /// <summary>
        /// 赋值上游的Cthread类
        /// </summary>
        [NonSerialized]
        private Cthread unitCell = null;
        /// <summary>
        /// Contours rebuilt from the two lines each time Getimage reads them, used only for
        /// drawing.
        /// </summary>
        [NonSerialized]
        private HXLDCont Line1 = null;
        [NonSerialized]
        private HXLDCont Line2 = null;
        /// <summary>
        /// Names of upstream outputs: the first selects the image, the second and third the two
        /// lines. A null name skips that input in Getimage, while an empty string makes Getimage
        /// fail.
        /// </summary>
        internal string Linkstring1 = null;
        internal string Linkstring2 = null;
        internal string Linkstring3 = null;
        #endregion
        #region 输出
        private double _resultDistance;
        /// <summary>
        /// Reading rounds the stored value to three decimals and writes it back, so 1.41421 is
        /// returned and kept as 1.414.
        /// </summary>
        internal double ResultDistance
        {
            get
            {
                _resultDistance = Math.Round(_resultDistance, 3);
                return _resultDistance;
            }
            set { _resultDistance = value; }
        }
        /// <summary>
        /// Chooses which angle goes into CommonResult.Q_Angle and the XYU U value: the first
        /// line's, the second line's, or the angle between them.
        /// </summary>
        internal AngleType angleType = AngleType.LLAng;
        #endregion
        #region 传输参数
        [NonSerialized]
        private HObject Image = new HObject();
        private object sender1 = new object();
        [NonSerialized]
        private object sender2 = new object();
        [NonSerialized]
        private object sender3 = new object();
        /// <summary>
        /// One CommonResult and one list are reused on every run; ExeModule recreates them when
        /// deserialization has left them null.
        /// </summary>
        [NonSerialized]
        private CommonResult commonResult = new CommonResult();
        [NonSerialized]
        private List<CommonResult> ResultsList = new List<CommonResult>();
        #endregion
        /// <summary>
        /// When set, ExeModule draws a red cross at the crossing point.
        /// </summary>
        internal bool showcross = false; //显示交点
        [NonSerialized]
        internal bool LoadFrm = false;
        [NonSerialized]
        internal double AngleFist = 0;
        [NonSerialized]
        internal double AngleSen = 0;
        [NonSerialized]
        internal List<XYU> L_result = new List<XYU>();//主界面结果
        #endregion

        #region 初始化

        public LLIntersect()
        {
            // The image link defaults to the image of the job selected in the tree, so a node must
            // be selected and the UI_LLintersect window must exist when the object is created.
            Linkstring1 = Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).GetoneImage();
            UI_LLintersect.Instance.linkControls1.Text = this.Linkstring1;
            // Loads the inputs at once so the image and lines can be shown in the window straight
            // away.
            Getimage();
        }
        #endregion
        #region 读取上游数据

        /// <summary>
        /// Fetches each linked input from the upstream cell and draws it in the module window when
        /// that window is visible. Returns false when a link string is empty or anything throws; a
        /// null link string only skips its input, leaving any earlier value in place.
        /// </summary>
        internal bool Getimage()
        {
            try
            {
                // The upstream cell is looked up once and kept for later calls.
                if (unitCell == null)
                {
                    unitCell = GetJoeName();
                }
                
                if (this.Linkstring1 != null)
                {
                    // Empty text fails the whole call, before any later input is read.
                    if (string.IsNullOrEmpty(Linkstring1))
                    { 
                        return false;
                    }
                    // The requested data type comes from the matching link control in the window.
                    DataType controlDataType = UI_LLintersect.Instance.linkControls1.DataType;
                    sender1 = unitCell.GeOutPutParamByName(Linkstring1, controlDataType);
                    this.Image = (HObject)(this.sender1);
                }

                if (this.Linkstring2 != null)
                {
                    if (string.IsNullOrEmpty(Linkstring2))
                    { 
                        return false;
                    }
                    this.Line1 = new HXLDCont();
                    DataType controlDataType = UI_LLintersect.Instance.linkControls2.DataType;
                    sender2 = unitCell.GeOutPutParamByName(Linkstring2, controlDataType);
                    inputLine1 = (QLine)sender2;

                    // Both endpoints go in as a two-point polygon, X as rows and Y as columns.
                    this.Line1.GenContourPolygonXld(new HTuple(inputLine1.起点.X).TupleConcat(inputLine1.终点.X),
                                                    new HTuple(inputLine1.起点.Y).TupleConcat(inputLine1.终点.Y));

                    HTuple Anglefist = null;
                    // AngleLx gives the line's angle to the horizontal axis in radians; TupleDeg
                    // turns it into degrees for AngleFist.
                    HOperatorSet.AngleLx(inputLine1.起点.X,
                                         inputLine1.起点.Y,
                                         inputLine1.终点.X,
                                         inputLine1.终点.Y,
                                         out Anglefist);
                    this.AngleFist = (double)Anglefist.TupleDeg();
                }

                if (this.Linkstring3 != null)
                {
                    if (string.IsNullOrEmpty(Linkstring3))
                    { 
                        return false;
                    }
                    DataType controlDataType = UI_LLintersect.Instance.linkControls3.DataType;
                    this.Line2 = new HXLDCont();
                    sender3 = unitCell.GeOutPutParamByName(Linkstring3, controlDataType);
                    inputLine2 = (QLine)sender3;

                    this.Line2.GenContourPolygonXld(new HTuple(inputLine2.起点.X).TupleConcat(inputLine2.终点.X),
                                                    new HTuple(inputLine2.起点.Y).TupleConcat(inputLine2.终点.Y));
                    HTuple Angsen = null;
                    HOperatorSet.AngleLx(inputLine2.起点.X,
                                         inputLine2.起点.Y,
                                         inputLine2.终点.X,
                                         inputLine2.终点.Y,
                                         out Angsen);
                    this.AngleSen = (double)Angsen.TupleDeg();
                }


                #region 传输图像及轮廓
                if (this.Image != null)
                {
                    if (UI_LLintersect.Instance.Visible)
                    {
                        // The image is shown only when this module's cell is the job currently
                        // selected in the tree.
                        if (this.unitCell.jobName == Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).jobName)
                        {
                        UI_LLintersect.Instance.hWindow_Final1.HobjectToHimage(this.Image);
                        }
                    }
                }

                // Line1 and Line2 stay null until their links are set, so a line that was never
                // read is simply not drawn.
                if (this.Line1 != null)
                {
                    if (UI_LLintersect.Instance.Visible)
                    { 
                        UI_LLintersect.Instance.hWindow_Final1.DispObj(this.Line1, "green");
                }
                }

                if (this.Line2 != null)
                {
                    if (UI_LLintersect.Instance.Visible)
                    {
                        UI_LLintersect.Instance.hWindow_Final1.DispObj(this.Line2, "green");
                    }
                }
                #endregion

                return true;
            }
            catch
            {
                // Any exception, including a fetched value that can't be cast to QLine or HObject,
                // ends here with false.
                UI_Out.M_instance.Output("获取数据失败", Color.Red);
                return false;
            }
        }
        #endregion
        #region 功能实现

        /// <summary>
        /// Runs the module once: refreshes the inputs, computes the results and publishes them.
        /// Returns false when the window is missing, a link is unset, the inputs can't be read or
        /// an exception is thrown, and true when the module is disabled.
        /// </summary>
        public override bool ExeModule()
        {
            try
            {
                if (UI_LLintersect.Instance == null)
                {
                    UI_Out.M_instance.OutputMsg("未实例，需要重新配置参数", Color.Red);
                    return false;
                }

                // All three inputs must be linked before anything is cleared or computed.
                if (this.Linkstring1 == null || this.Linkstring2 == null || this.Linkstring3 == null) return false;
                

                // Called before any new value of this run is published.
                DelectOutput();

                // When the module is disabled nothing is computed and the method falls through to
                // return true.
                if (ModuleParam.IsUse)
                {

                    if (!Getimage())
                    {
                        UI_Out.M_instance.Output("获取参数失败", Color.Red);
                        return false;
                    }

                    if (Image == null)
                    {
                        UI_Out.M_instance.Output("无图像输入", Color.Red);
                        return false;

                    }

                    // These fields are marked NonSerialized, so they are null after
                    // deserialization and are rebuilt here.
                    if (commonResult == null) commonResult = new CommonResult();
                    if (ResultsList == null) ResultsList = new List<CommonResult>();
                    // The same list object stays registered in ResultsDic, so clearing it also
                    // empties the cell's entry until the new result is added.
                    if (ResultsList.Count > 0) ResultsList.Clear();
                    if (unitCell.ResultsDic == null) unitCell.ResultsDic = new Dictionary<string, List<CommonResult>>();

                    if (!unitCell.ResultsDic.ContainsKey(ModuleParam.ModuleName))
                    {
                        unitCell.ResultsDic.Add(ModuleParam.ModuleName, ResultsList);
                    }
                    #region 功能实现
                    #region 线线交点
                    // IntersectionLines treats both as infinite lines, so the crossing point may
                    // lie outside the segments.
                    HOperatorSet.IntersectionLines(inputLine1.起点.X,
                                                inputLine1.起点.Y,
                                                inputLine1.终点.X,
                                                inputLine1.终点.Y,
                                                inputLine2.起点.X,
                                                inputLine2.起点.Y,
                                                inputLine2.终点.X,
                                                inputLine2.终点.Y,
                                                out HTuple R, out HTuple C, out HTuple isOverlapping);
                    #endregion
                    #region 夹角
                    HTuple angleLL = null;
                    // AngleLl returns the signed angle from the first line to the second in
                    // radians, between -pi and pi.
                    HOperatorSet.AngleLl(inputLine1.起点.X,
                                       inputLine1.起点.Y,
                                       inputLine1.终点.X,
                                       inputLine1.终点.Y,
                                       inputLine2.起点.X,
                                       inputLine2.起点.Y,
                                       inputLine2.终点.X,
                                       inputLine2.终点.Y,
                                       out angleLL);
                    #endregion
                    #region 交点的显示   
                    HXLDCont cross = new HXLDCont();
                    List<HXLD> xldcross = new List<HXLD>();
                    // A cross of size 50 at angle 0 is drawn at (R, C). If the lines are parallel
                    // R and C are empty, and so is the cross.
                    cross.GenCrossContourXld(R, C, 50, 0.0);
                    // The cross is published as a one-item XLD list before the parallel case below
                    // turns R and C into NaN.
                    xldcross.Add(new HXLD(cross));

                    // In the module's own run it draws in the module window; otherwise it draws in
                    // the main image window only while Solution.starfrom is set and Operatoolrun
                    // is not.
                    if (Runtool && showcross)
                        UI_LLintersect.Instance.hWindow_Final1.DispObj(cross, "red");
                    else if (showcross && Solution.starfrom)
                    {
                        if (!Operatoolrun)
                        {
                            GetImageWindowControl().hwc_imageWindow.DispObj(cross, "red");
                        }
                    }
                    AddOutPutParam("线线交点", DataType.XLD.ToString(), xldcross);
                    #endregion

                    #region 界面显示
                    // Parallel lines have no crossing: the point is then NaN and they are flagged parallel.
                    if (R.Length == 0) { R = double.NaN; C = double.NaN; isOverlapping = 1; }
                    // The factor 57.29577951308232 is 180/pi, turning radians into degrees; 0.5
                    // rad shows as 28.64789.
                    UI_LLintersect.Instance.ResulenumX.Value = Math.Round((double)R, 5).ToString();
                      UI_LLintersect.Instance.ResulenumY.Value = Math.Round((double)C, 5).ToString();
                    UI_LLintersect.Instance.ResulenumA.Value = Math.Round((double)(angleLL * 57.29577951308232), 5).ToString();
                    // isOverlapping is nonzero when HALCON finds the two lines collinear, or set
                    // above for parallel lines. It is shown here and also published as the "平行" flag.
                    if ((int)isOverlapping == 0)
                        UI_LLintersect.Instance.IsOverlapping.Value = "False";
                    else
                        UI_LLintersect.Instance.IsOverlapping.Value = "True";
                    #endregion

                    #region 传出数据
                    // Cleared so L_result holds only this run's point.
                    if (L_result.Count != 0)
                        L_result.Clear();
                    // The distance is between the segments, not the infinite lines, so it can be
                    // nonzero even when a crossing point was found above.
                    ResultDistance = DistanceLineToLine(inputLine1, inputLine2);
                    AddOutPutParam("线线距离", DataType.Double.ToString(), ResultDistance);
                    AddOutPutParam("交点X", DataType.Double.ToString(), Math.Round((double)R, 5));
                    AddOutPutParam("交点Y", DataType.Double.ToString(), Math.Round((double)C, 5));
                    AddOutPutParam("夹角(deg)", DataType.Double.ToString(), Math.Round((double)(angleLL * 57.29577951308232), 5));
                    AddOutPutParam("夹角(rad)", DataType.Double.ToString(), Math.Round((double)angleLL, 5));
                    // The side angles are already in degrees from Getimage, so they need no
                    // conversion.
                    AddOutPutParam("第一边角(deg)", DataType.Double.ToString(), Math.Round(AngleFist, 5));
                    AddOutPutParam("第二边角(deg)", DataType.Double.ToString(), Math.Round(AngleSen, 5));

                    commonResult.ProjectId = this.ModuleParam.ProjectID;
                    commonResult.Tooltype = this.ModuleParam.tooltype;
                    commonResult.Q_ROW = Math.Round((double)R, 5);
                    commonResult.Q_COL = Math.Round((double)C, 5);
                    // FistAng and SenAng store the side angle unrounded, while the angle between
                    // the lines is rounded to a whole degree: 0.5 rad becomes 28.6479 and then 29.
                    switch (angleType)
                    {
                        case AngleType.FistAng:
                            commonResult.Q_Angle = AngleFist;
                            break;
                        case AngleType.SenAng:
                            commonResult.Q_Angle = AngleSen;
                            break;
                        case AngleType.LLAng:
                            commonResult.Q_Angle = Math.Round((double)(angleLL * 57.29577951308232));
                            break;
                        default:
                            commonResult.Q_Angle = Math.Round((double)(angleLL * 57.29577951308232));
                            break;
                    }
                    // After the clear above the list holds just this result, and it is written
                    // back under the module name.
                    ResultsList.Add(commonResult);
                    unitCell.ResultsDic[ModuleParam.ModuleName] = ResultsList;
                    // The XYU pairs the crossing point with the same angle chosen for Q_Angle.
                    XYU _xyu = new XYU();
                    _xyu.Point.X = Math.Round((double)R, 5);
                    _xyu.Point.Y = Math.Round((double)C, 5);
                    _xyu.U = commonResult.Q_Angle;
                    L_result.Add(_xyu);
                    AddOutPutParam("点位置集合", DataType.PosXY.ToString(), L_result);
                    if ((int)isOverlapping == 0)
                        AddOutPutParam("平行", DataType.Bool.ToString(), false);
                    else
                        AddOutPutParam("平行", DataType.Bool.ToString(), true);

                    AddOutPutParam("模块运行状态", DataType.Bool.ToString(), true);
                    #endregion
                    #endregion
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the run publishes a false run status, logs the error
                // and returns false.
                AddOutPutParam("模块运行状态", DataType.Bool.ToString(), false);
                Log.SaveError(ex);
                return false;
            }

            // Reached only when the module is disabled.
            return true;

        }
        #endregion
        #region 具体计算方式
        /// <summary>
        /// 计算线与线的距离
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        public static double DistanceLineToLine(QLine line1, QLine line2)
        {
            // Finds the closest points of the segments P1+ta(P2-P1) and P3+tb(P4-P3) by setting
            // both partial derivatives of their squared distance to zero; the c values are the
            // coefficients of that 2x2 system. Returns -1 if anything throws.
            try
            {
                double result;
                double x1 = line1.起点.X;
                double y1 = line1.起点.Y;
                double x2 = line1.终点.X;
                double y2 = line1.终点.Y;
                double x3 = line2.起点.X;
                double y3 = line2.起点.Y;
                double x4 = line2.终点.X;
                double y4 = line2.终点.Y;

                XY tmp1 = new XY() { X = x1, Y = y1 };
                XY tmp2 = new XY() { X = x2, Y = y2 };
                XY tmp3 = new XY() { X = x3, Y = y3 };
                XY tmp4 = new XY() { X = x4, Y = y4 };

                // c1 and c5 are the squared segment lengths, c2 and c4 are minus the dot product
                // of the two directions, and c3 and c6 come from the offset P1-P3.
                double c1 = (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1);
                double c2 = -((x2 - x1) * (x4 - x3) + (y2 - y1) * (y4 - y3));
                double c3 = -((x1 - x2) * (x1 - x3) + (y1 - y2) * (y1 - y3));

                double c4 = -((x2 - x1) * (x4 - x3) + (y2 - y1) * (y4 - y3));
                double c5 = (x4 - x3) * (x4 - x3) + (y4 - y3) * (y4 - y3);
                double c6 = -((x1 - x3) * (x4 - x3) + (y1 - y3) * (y4 - y3));

                // Cramer's rule on c1*ta + c2*tb = -c3 and c4*ta + c5*tb = -c6. Example:
                // (0,0)-(2,0) and (1,-1)-(1,1) give c1=c5=4, c2=c4=0, c3=c6=-2, so ta=tb=0.5 and
                // both closest points are (1,0).
                double ta = (c2 * c6 - c5 * c3) / (c1 * c5 - c2 * c4);
                double tb = (c1 * c6 - c4 * c3) / (c2 * c4 - c1 * c5);


                // If both parameters fall inside their segments, the closest points lie on the
                // segments themselves. For crossing segments the result is then 0, because both
                // points are the crossing point. When the 2x2 system's determinant c1*c5 - c2*c4
                // is zero (parallel segments) ta and tb are undefined, and the closest points lie
                // at an end, so the endpoint branch below measures them.
                if (c1 * c5 - c2 * c4 != 0 && 0 <= ta && ta <= 1 && 0 <= tb && tb <= 1)
                {

                    // The closest points on each segment at parameters ta and tb.
                    double XAB = x1 + ta * (x2 - x1);
                    double YAB = y1 + ta * (y2 - y1);

                    double XST = x3 + tb * (x4 - x3);
                    double YST = y3 + tb * (y4 - y3);

                    XY bc = new XY(XAB, YAB);
                    XY de = new XY(XST, YST);
                    result = (bc - de).GetDistance;
                }
                else
                {
                    // Each endpoint is measured against the other segment and the smallest of the
                    // four distances is kept; for segments that don't cross this is their shortest
                    // distance.
                    var shortest1 = DistancePointToSegment(tmp1, tmp3, tmp4);
                    var shortest2 = DistancePointToSegment(tmp2, tmp3, tmp4);
                    var shortest3 = DistancePointToSegment(tmp3, tmp1, tmp2);
                    var shortest4 = DistancePointToSegment(tmp4, tmp1, tmp2);
                    result = shortest1 < shortest2 ? shortest1 : shortest2;
                    result = result < shortest3 ? result : shortest3;
                    result = result < shortest4 ? result : shortest4;
                }


                return result;
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
                return -1;
            }
        }

        /// <summary>
        /// 获取点P到线段的最短距离
        /// </summary>
        /// <param name="p"></param>
        /// <param name="pStart"></param>
        /// <param name="pEnd"></param>
        /// <returns></returns>
        public static double DistancePointToSegment(XY p, XY pStart, XY pEnd)
        {
            // Projects p onto the segment, clamps the projection to the segment's ends, and
            // returns the distance from p to that clamped point, or -1 if anything throws.
            try
            {
                double vx = (pEnd - pStart).X; //x;直线差值X;
                double vy = (pEnd - pStart).Y; //y;
                double vx1 = p.X - pStart.X; //数量积第一步;
                double vy1 = p.Y - pStart.Y; //数量积第二步;
                double vx2;
                double vy2;
                double len = vx * vx + vy * vy;//线段距离
                // r is the projection parameter along the segment: 0 at pStart, 1 at pEnd.
                double r = (vx1 * vx + vy1 * vy) / len;
                // Clamping moves the foot of the perpendicular to the nearer end when it falls
                // outside. Example: p=(3,1) on (0,0)-(2,0) gives r=6/4=1.5, clamped to 1, so the
                // point is (2,0) and the distance is sqrt(2), about 1.414.
                if (r > 1)
                {
                    r = 1;
                }
                if (r < 0)
                {
                    r = 0;
                }
                double x = pStart.X + r * vx;
                double y = pStart.Y + r * vy;
                vx2 = x - p.X;
                vy2 = y - p.Y;
                return Math.Sqrt(vx2 * vx2 + vy2 * vy2);
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
                return -1;
            }
        }
        #endregion
        #region 反序列化
        /// <summary>
        /// L_result is NonSerialized, so it comes back null after deserialization; it is rebuilt
        /// here because ExeModule reads L_result.Count without a null check.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            this.L_result = new List<XYU>();
        }
        #endregion
    }
}
