/*
 * A WinForms control for one eight-sensor flowmeter session. It shows each sensor's flow and
 * temperature, raises alarms against per-sensor thresholds, plots both on rolling charts, saves
 * and loads its settings as XML, and writes a CSV history log for a chosen time window. Live
 * readings come from the public Flow and Temp arrays, and logged samples come from the ring arrays
 * Flow0-Flow7, Temp0-Temp7 and Stamp, indexed through datPtr; this code only reads or clears these
 * fields. SessionInitialize resets the state, rebuilds the settings slots and starts three timers:
 * tmrLogger refreshes the display, the alarms and the log state, tmrPreSesStart adds chart points
 * at the collection frequency, and trmZoom releases zoomed charts. Settings pass through
 * ConfigSettings: saveConfig copies the controls into the slots before handleXML writes them, and
 * handleXML reads them before loadConfig copies them back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace FlowmeterLogger
{
    public partial class SessionControl : UserControl
    {
        public bool TEST_CODE = false;
        /// <summary>
        /// The 19 CSV columns: three fixed ones, then a Temp and Flow pair for each of the eight
        /// sensors, in the same order that writeHistoryLog writes each row's values.
        /// editSensorHeaders overwrites entries 3 to 18 with the current sensor names.
        /// </summary>
        public string[] csvHeader = { "MACID / Session Name", "StartDate", "TimeStamp", "Temp1", "Flow1", "Temp2", "Flow2", "Temp3", "Flow3", "Temp4", "Flow4", "Temp5", "Flow5", "Temp6", "Flow6", "Temp7", "Flow7", "Temp8", "Flow8" };
        /// <summary>
        /// One dialog instance serves every rename. A form shown with ShowDialog is hidden rather
        /// than disposed when it closes, so its text box still holds the last name entered.
        /// </summary>
        private frmSessNameEntry sessNameEntry = new frmSessNameEntry();
        /// <summary>
        /// Receives one notice from checkAlarm each time any alarm sets or clears.
        /// </summary>
        private frmPopupAlm popAlm = new frmPopupAlm();

        public string name = null;
        public string mac = null;
        public string ip = null;
        /// <summary>
        /// Path of the CSV history log, chosen in btnStart_Click; writeHistoryLog overwrites this
        /// file.
        /// </summary>
        public string filename = null;

        public int devIdx = 0;
        public int tabIdx = 0;

        //What sessions this tab belongs to from main UI.
        public string sessIdx = null;

        public bool dev_update = false;
        /// <summary>
        /// Becomes true only after writeHistoryLog has finished writing the file without an
        /// exception.
        /// </summary>
        public bool history_collected = false;
        public bool new_dataPoint = false;

        /// <summary>
        /// True only when SessionInitialize was passed exactly "OPEN".
        /// </summary>
        public bool is_initalized = false;

        public long curPoint = 0;


        /// <summary>
        /// Milliseconds between chart points: the seconds in nudColFreq times MILLSEC, so 1.5 gives
        /// 1500.
        /// </summary>
        public int collection_freq = 1000;

        /// <summary>
        /// Latest reading per sensor, index 0 to 7, in Metric units. shownFlow and shownTemp
        /// convert these values for the text boxes, the alarms and the charts.
        /// </summary>
        public float [] Flow = new float[8];
        public float [] Temp = new float[8];

        /// <summary>
        /// X value of the next chart point. tmrPreSesStart_Tick raises it by one before adding the
        /// points, so the first point sits at X = 1.
        /// </summary>
        public double numChartPts = 0;
        //Contains ~3 days worth of data-points (at one point per second collection rate)

          public float[] Flow0 = new float[259200];
          public float[] Temp0 = new float[259200];

          public float[] Flow1 = new float[259200];
          public float[] Temp1 = new float[259200];

          public float[] Flow2 = new float[259200];
          public float[] Temp2 = new float[259200];

          public float[] Flow3 = new float[259200];
          public float[] Temp3 = new float[259200];

          public float[] Flow4 = new float[259200];
          public float[] Temp4 = new float[259200];

          public float[] Flow5 = new float[259200];
          public float[] Temp5 = new float[259200];

          public float[] Flow6 = new float[259200];
          public float[] Temp6 = new float[259200];

          public float[] Flow7 = new float[259200];
          public float[] Temp7 = new float[259200];

          /// <summary>
          /// Stamp[p] is the time of the sample at index p in every FlowN and TempN array.
          /// writeHistoryLog takes Stamp.Length as the ring size, so all seventeen arrays need the
          /// same length.
          /// </summary>
          public DateTime[] Stamp = new DateTime[259200];

        //Flag to determine whether arrays with min:hour:second range are being logged to file.
        public bool hisArrsFull = false;

        //Number of pts collected when log is created.
        //Use This Number To determine number of points in log.
        public long ptsCollecedDurHisLog = 0;

        /// <summary>
        /// Whether each alarm may fire. handleAlarmEnableChecks sets these from both checked lists.
        /// </summary>
        public bool[] flow_high_enabled = new bool[8];
        public bool[] flow_low_enabled = new bool[8];
        public bool[] temp_high_enabled = new bool[8];
        public bool[] temp_low_enabled = new bool[8];

        /// <summary>
        /// Current alarm state, recomputed by checkAlarm on every tmrLogger tick.
        /// </summary>
        public bool[] flow_high_set = new bool[8];
        public bool[] flow_low_set = new bool[8];
        public bool[] temp_high_set = new bool[8];
        public bool[] temp_low_set = new bool[8];

        //Keep track of last notified alarm state.
        public bool[] last_flow_high_set = new bool[8];
        /// <summary>
        /// checkAlarm compares these with the fresh states, so a notice goes out once per change
        /// and not once per tick.
        /// </summary>
        public bool[] last_flow_low_set = new bool[8];
        public bool[] last_temp_high_set = new bool[8];
        public bool[] last_temp_low_set = new bool[8];

        /// <summary>
        /// Thresholds kept in step with the nudHF/nudLF/nudHT/nudLT boxes by nud_ValueChanged. They
        /// are compared with the shown values, so they count in whichever units are selected.
        /// </summary>
        public float[] almHighFlow = new float[8];
        public float[] almLowFlow = new float[8];

        public float[] almHighTemp = new float[8];
        public float[] almLowTemp = new float[8];

        /// <summary>
        /// Follows checkBox1 and decides whether checkAlarm beeps.
        /// </summary>
        public bool alm_audible = false;

        /// <summary>
        /// Cleared at the start of each tmrLogger tick, then set if any alarm is set on that tick.
        /// </summary>
        public bool any_alm_set = false;

        bool zoom = false;
        /// <summary>
        /// After the first history-log write error is shown, later errors stay silent until
        /// SessionInitialize clears this flag.
        /// </summary>
        bool logErr_1stDis = false;

        public string[] sessSenName = new string[8];

        private int loadChartSeriesNames_TIME = 1;
        /// <summary>
        /// Set by loadConfig; the next tmrLogger tick copies the sensor names into both charts'
        /// legends and clears it.
        /// </summary>
        private bool loadChartSeriesNames = false;
        private int reenable_saveload_time = 5;

        /// <summary>
        /// Fifty settings slots: 0-9 hold the named encodings, 10-17 the eight sensor names, and
        /// 18-49 the thresholds. Each slot stays null until initCategories fills it.
        /// </summary>
        public Config[] ConfigSettings = new Config[50];

        /// <summary>
        /// Converts seconds from nudColFreq into timer milliseconds.
        /// </summary>
        private const int MILLSEC = 1000;
        private const string STR_READ = "READ";
        private const string STR_WRITE = "WRITE";
        private const string XML_ROOT = "FlowmeterLoggerSettings";
        // Points kept in each chart series; past this the oldest goes.
        private const int MAX_CHART_PTS = 600;
        // trmZoom ticks that a chart stays zoomed before it follows live data again.
        private const int ZOOM_PAUSE_TICKS = 30;

        /// <summary>
        /// Slot indexes in ConfigSettings. Thresholds come in blocks of eight: flow low 18-25, flow
        /// high 26-33, temp low 34-41, temp high 42-49. Sensor 7's name is slot 16, which the code
        /// uses directly.
        /// </summary>
        private const int IDX_SENSOR1_NAME = 10;
        private const int IDX_SENSOR2_NAME = 11;
        private const int IDX_SENSOR3_NAME = 12;
        private const int IDX_SENSOR4_NAME = 13;
        private const int IDX_SENSOR5_NAME = 14;
        private const int IDX_SENSOR6_NAME = 15;
        private const int IDX_SENSOR8_NAME = 17;
        private const int IDX_FLOW1_LOW_THRESH = 18;
        private const int IDX_FLOW2_LOW_THRESH = 19;
        private const int IDX_FLOW3_LOW_THRESH = 20;
        private const int IDX_FLOW4_LOW_THRESH = 21;
        private const int IDX_FLOW5_LOW_THRESH = 22;
        private const int IDX_FLOW6_LOW_THRESH = 23;
        private const int IDX_FLOW7_LOW_THRESH = 24;
        private const int IDX_FLOW8_LOW_THRESH = 25;
        private const int IDX_FLOW1_HIGH_THRESH = 26;
        private const int IDX_FLOW2_HIGH_THRESH = 27;
        private const int IDX_FLOW3_HIGH_THRESH = 28;
        private const int IDX_FLOW4_HIGH_THRESH = 29;
        private const int IDX_FLOW5_HIGH_THRESH = 30;
        private const int IDX_FLOW6_HIGH_THRESH = 31;
        private const int IDX_FLOW7_HIGH_THRESH = 32;
        private const int IDX_FLOW8_HIGH_THRESH = 33;
        private const int IDX_TEMP1_LOW_THRESH = 34;
        private const int IDX_TEMP2_LOW_THRESH = 35;
        private const int IDX_TEMP3_LOW_THRESH = 36;
        private const int IDX_TEMP4_LOW_THRESH = 37;
        private const int IDX_TEMP5_LOW_THRESH = 38;
        private const int IDX_TEMP6_LOW_THRESH = 39;
        private const int IDX_TEMP7_LOW_THRESH = 40;
        private const int IDX_TEMP8_LOW_THRESH = 41;
        private const int IDX_TEMP1_HIGH_THRESH = 42;
        private const int IDX_TEMP2_HIGH_THRESH = 43;
        private const int IDX_TEMP3_HIGH_THRESH = 44;
        private const int IDX_TEMP4_HIGH_THRESH = 45;
        private const int IDX_TEMP5_HIGH_THRESH = 46;
        private const int IDX_TEMP6_HIGH_THRESH = 47;
        private const int IDX_TEMP7_HIGH_THRESH = 48;
        private const int IDX_TEMP8_HIGH_THRESH = 49;

        /// <summary>
        /// IDLE goes to WAITING when Start is pressed. WAITING goes to LOGGING on the first tick at
        /// or after logStart. LOGGING goes back to IDLE on the first tick at or after logEnd, and
        /// that tick writes the CSV.
        /// </summary>
        public enum STATE { IDLE, WAITING, LOGGING }
        public STATE SESSION_STATE = STATE.IDLE;

        //Ring position and history window, handed over from the device on each new sample.
        public long datPtr = 0;
        public long hisStartPtr = 0;
        public DateTime hisEndStamp;

        /// <summary>
        /// Taken from cbUnits.Text. Only the exact text "Imperial" turns on conversion in shownFlow
        /// and shownTemp.
        /// </summary>
        public string units = "Metric";
        /// <summary>
        /// When set, the next tmrLogger tick copies sessName into the gbSession caption and clears
        /// this flag.
        /// </summary>
        public bool updateSessionName = false;
        /// <summary>
        /// True exactly while the state machine is in LOGGING.
        /// </summary>
        public bool his_start = false;
        /// <summary>
        /// initConfig reads loadcfgfilepath only while this is true.
        /// </summary>
        public bool bloadConfig = false;
        /// <summary>
        /// Consecutive trmZoom ticks that chart1 has stayed zoomed; zoomPause counts them.
        /// </summary>
        public int chart1PauseCts = 0;
        public int chart2PauseCts = 0;
        /// <summary>
        /// Defaults to mac in initName, can be replaced by a rename or a loaded config, and fills
        /// the first column of every CSV row.
        /// </summary>
        public string sessName = null;
        public string loadcfgfilepath = null;

        //Set when a check changes; the next tmrLogger tick applies the checks.
        private bool checksChanged = false;
        //The history log window chosen with the Start button.
        private DateTime logStart;
        private DateTime logEnd;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent has to run first because every control used below is created there.
        /// The handlers are attached only here, so calling SessionInitialize again does not attach
        /// them twice.
        /// </summary>
        public SessionControl()
        {
            InitializeComponent();
            //Set all series to high by default.
            for (int i = 0; i < checkedListBox2.Items.Count; i++)
                checkedListBox2.SetItemChecked(i, true);

            //Pick Only current and future dates from the date picker inputs of the session history.
            datePicker1.MinDate = DateTime.Now.Date;
            // DateTime.Now.Date is midnight today, so the pickers refuse any earlier day but still
            // allow earlier times today.
            datePicker2.MinDate = DateTime.Now.Date;

            TimePicker1.MinDate = DateTime.Now.Date;
            TimePicker2.MinDate = DateTime.Now.Date;

            // Makes the sixteen reading boxes ignore typed keys; tmrLogger still writes their
            // Text.
            txtFlow0.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtFlow1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtFlow2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtFlow3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtFlow4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtFlow5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtFlow6.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtFlow7.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);

            txtTemp0.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtTemp1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtTemp2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtTemp3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtTemp4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtTemp5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtTemp6.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);
            txtTemp7.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtDisplayVals_KeyPress);

            // Each of the 32 threshold boxes shares nud_ValueChanged, which finds its target array
            // from the box's name.
            nudHF0.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHF1.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHF2.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHF3.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHF4.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHF5.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHF6.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHF7.ValueChanged += new System.EventHandler(nud_ValueChanged);

            nudLF0.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLF1.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLF2.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLF3.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLF4.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLF5.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLF6.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLF7.ValueChanged += new System.EventHandler(nud_ValueChanged);

            nudHT0.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHT1.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHT2.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHT3.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHT4.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHT5.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHT6.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudHT7.ValueChanged += new System.EventHandler(nud_ValueChanged);

            nudLT0.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLT1.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLT2.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLT3.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLT4.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLT5.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLT6.ValueChanged += new System.EventHandler(nud_ValueChanged);
            nudLT7.ValueChanged += new System.EventHandler(nud_ValueChanged);

            // Replaces the default frame of these group boxes with the SteelBlue border drawn in
            // gBSession_Paint.
            gbAlarms.Paint += new PaintEventHandler(gBSession_Paint);
            gbDateTimePicker.Paint += new PaintEventHandler(gBSession_Paint);
            gbGraphs.Paint += new PaintEventHandler(gBSession_Paint);
            gbSessCtrls.Paint += new PaintEventHandler(gBSession_Paint);
            gbSession.Paint += new PaintEventHandler(gBSession_Paint);
            gbSessionIndc.Paint += new PaintEventHandler(gBSession_Paint);
        }

        /// <summary>
        /// Resets the session to an empty IDLE state and restarts its timers. It can be called more
        /// than once, because no handlers are attached here. It clears the Flow and Temp ring
        /// arrays but leaves Stamp as it is.
        /// </summary>
        public void SessionInitialize(string openClose)
        {
            //Set all series to high by default.
            for (int i = 0; i < checkedListBox2.Items.Count; i++)
                checkedListBox2.SetItemChecked(i, true);

            //Pick Only current and future dates from the date picker inputs of the session history.
            datePicker1.MinDate = DateTime.Now.Date;
            datePicker2.MinDate = DateTime.Now.Date;

            TimePicker1.MinDate = DateTime.Now.Date;
            TimePicker2.MinDate = DateTime.Now.Date;

            name = null;
            mac = null;
            ip = null;
            filename = null;

            devIdx = 0;
            tabIdx = 0;

            dev_update = false;
            history_collected = false;
            new_dataPoint = false;
            alm_audible = false;

            curPoint = 0;
            // Brought back to one second here even though nudColFreq keeps its value;
            // nudColFreq_ValueChanged only runs when that box changes.
            collection_freq = MILLSEC;
            numChartPts = 0;

            sessIdx = null;

            hisStartPtr = 0;
            hisEndStamp = DateTime.MinValue;
            hisArrsFull = false;

            datPtr = 0;
            ptsCollecedDurHisLog = 0;

            Array.Clear(Flow0, 0, Flow0.Length);
            Array.Clear(Flow1, 0, Flow1.Length);
            Array.Clear(Flow2, 0, Flow2.Length);
            Array.Clear(Flow3, 0, Flow3.Length);
            Array.Clear(Flow4, 0, Flow4.Length);
            Array.Clear(Flow5, 0, Flow5.Length);
            Array.Clear(Flow6, 0, Flow6.Length);
            Array.Clear(Flow7, 0, Flow7.Length);

            Array.Clear(Temp0, 0, Temp0.Length);
            Array.Clear(Temp1, 0, Temp1.Length);
            Array.Clear(Temp2, 0, Temp2.Length);
            Array.Clear(Temp3, 0, Temp3.Length);
            Array.Clear(Temp4, 0, Temp4.Length);
            Array.Clear(Temp5, 0, Temp5.Length);
            Array.Clear(Temp6, 0, Temp6.Length);
            Array.Clear(Temp7, 0, Temp7.Length);

            for (int i = 0; i < 8; i++)
            {
                Flow[i] = (float)0.0;
                Temp[i] = (float)0.0;
                flow_high_enabled[i] = false;
                flow_low_enabled[i] = false;
                temp_high_enabled[i] = false;
                temp_low_enabled[i] = false;

                flow_high_set[i] = false;
                flow_low_set[i] = false;
                temp_high_set[i] = false;
                temp_low_set[i] = false;

                almHighFlow[i] = 0;
                almLowFlow[i] = 0;

                almHighTemp[i] = 0;
                almLowTemp[i] = 0;

                last_flow_high_set[i] = false;
                last_flow_low_set[i] = false;
                last_temp_high_set[i] = false;
                last_temp_low_set[i] = false;
            }

            // Setting the index may fire cbUnits_SelectedIndexChanged, which copies the combo
            // text. The assignment that follows makes units "Metric" either way. Index 0 of
            // cbGraphView shows both charts.
            cbUnits.SelectedIndex = 0;
            units = "Metric";
            cbGraphView.SelectedIndex = 0;

            updateSessionName = false;
            his_start = false;

            any_alm_set = false;

            chart1PauseCts = 0;
            chart2PauseCts = 0;

            logErr_1stDis = false;

            // Any string other than exactly "OPEN", including null, leaves the session
            // uninitialized.
            if (openClose == "OPEN")
            {
                is_initalized = true;
            }
            else
            {
                is_initalized = false;
            }

            SESSION_STATE = STATE.IDLE;

            tmrLogger.Start();
            // The chart timer interval comes from nudColFreq in seconds; for example, 2 gives 2000
            // ms. The cast drops fractions of a millisecond.
            tmrPreSesStart.Interval = (int)(nudColFreq.Value * MILLSEC);
            tmrPreSesStart.Start();
            trmZoom.Start();

            // Recreates all fifty slots, so any Content from an earlier load is dropped.
            // saveConfig, loadConfig and handleXML all depend on these slots existing.
            initCategories();
            
        }

        /// <summary>
        /// Loads settings only when btnLoadConfig_Click, or other code, has set bloadConfig. A
        /// failed read leaves every control as it was.
        /// </summary>
        public void initConfig()
        {
            if (bloadConfig == true)
            {
                // loadConfig runs only on a complete read, because handleXML returns 1 before
                // touching any slot when the file is bad.
                if (handleXML(STR_READ, loadcfgfilepath) == 0)
                {
                    loadConfig();
                }             
            }

        }

        /// <summary>
        /// Only lblMac is updated here; the gbSession caption keeps its text until
        /// updateSessionName is set.
        /// </summary>
        public void initName()
        {
            lblMac.Text = mac;
            sessName = mac;
        }

        /// <summary>
        /// Copies the controls into the settings slots. The alarm checks are packed into four hex
        /// bytes: flow high, temp high, flow low and temp low, one bit per sensor. handleXML writes
        /// the slots afterwards.
        /// </summary>
        public void saveConfig()
        {
            int i;

            int id = 0;
            byte flow4bit = 0;
            byte flow3bit = 0;

            byte temp4bit = 0;
            byte temp3bit = 0;

            byte alarmBits = 0;
            byte sensBits = 0;

            // checkedListBox1 has four items per sensor k: 4k flow high, 4k+1 temp high, 4k+2 flow
            // low and 4k+3 temp low. The item's position within its group of four picks the byte,
            // and k picks the bit. If items 4 and 9 are checked, flow4bit gets bit 1 (0x02) and
            // temp4bit gets bit 2 (0x04).
            for (i = 0; i < checkedListBox1.Items.Count; i++)
            {
                //Encode Flow 4 Bits into the Flowmeter Config Encoding.
                switch (i)
                {
                    case 0:
                    case 4:
                    case 8:
                    case 12:
                    case 16:
                    case 20:
                    case 24:
                    case 28:
                        {
                            id = (i / 4);
                            // Each bit is added at most once, so += packs the bits just as OR
                            // would.
                            flow4bit += (byte)(Convert.ToByte(checkedListBox1.GetItemChecked(i)) << id);
                        }
                        break;
                    case 1:
                    case 5:
                    case 9:
                    case 13:
                    case 17:
                    case 21:
                    case 25:
                    case 29:
                        {
                            id = ((i - 1) / 4);
                            temp4bit += (byte)(Convert.ToByte(checkedListBox1.GetItemChecked(i)) << id);
                        }
                        break;
                    case 2:
                    case 6:
                    case 10:
                    case 14:
                    case 18:
                    case 22:
                    case 26:
                    case 30:
                        {
                            id = ((i - 2) / 4);
                            flow3bit += (byte)(Convert.ToByte(checkedListBox1.GetItemChecked(i)) << id);
                        }
                        break;
                    case 3:
                    case 7:
                    case 11:
                    case 15:
                    case 19:
                    case 23:
                    case 27:
                    default:
                        {
                            id = ((i - 3) / 4);
                            temp3bit += (byte)(Convert.ToByte(checkedListBox1.GetItemChecked(i)) << id);
                        }
                        break;
                }
            }

            // The first half of checkedListBox2 holds the alarm enables, with item i at bit i.
            // Items 0 and 2 checked give alarmBits 0x05.
            for (i = 0; i < (checkedListBox2.Items.Count / 2); i++)
            {
                id = i;
                alarmBits += (byte)(Convert.ToByte(checkedListBox2.GetItemChecked(i)) << id);
            }
            // The second half holds the graph enables. With 16 items, items 8 to 15 become bits 0
            // to 7 of sensBits.
            for (i = (checkedListBox2.Items.Count / 2); i < checkedListBox2.Items.Count; i++)
            {
                id = i - 8;
                sensBits += (byte)(Convert.ToByte(checkedListBox2.GetItemChecked(i)) << id);
            }

            //Write Flowmeter Config
            ConfigSettings[0].Content = flow4bit.ToString("X2");
            ConfigSettings[1].Content = temp4bit.ToString("X2");
            ConfigSettings[2].Content = flow3bit.ToString("X2");
            ConfigSettings[3].Content = temp3bit.ToString("X2");

            //Write Alarm Config
            ConfigSettings[4].Content = alarmBits.ToString("X2");

            //Write Sensor Graph Config
            ConfigSettings[5].Content = sensBits.ToString("X2");

            // A null session name is written as an empty element, because handleXML replaces null
            // Content with "".
            ConfigSettings[6].Content = sessName;

            // The numbers below are written with the current culture, which is also the one
            // loadConfig's TryParse uses.
            ConfigSettings[7].Content = (cbUnits.SelectedIndex).ToString();

            ConfigSettings[8].Content = (nudColFreq.Value).ToString();

            ConfigSettings[9].Content = (checkBox1.Checked).ToString();

            ConfigSettings[IDX_SENSOR1_NAME].Content = gbS1.Text;
            ConfigSettings[IDX_SENSOR2_NAME].Content = gbS2.Text;
            ConfigSettings[IDX_SENSOR3_NAME].Content = gbS3.Text;
            ConfigSettings[IDX_SENSOR4_NAME].Content = gbS4.Text;
            ConfigSettings[IDX_SENSOR5_NAME].Content = gbS5.Text;
            ConfigSettings[IDX_SENSOR6_NAME].Content = gbS6.Text;
            ConfigSettings[16].Content = gbS7.Text;
            ConfigSettings[IDX_SENSOR8_NAME].Content = gbS8.Text;

            ConfigSettings[IDX_FLOW1_LOW_THRESH].Content = nudLF0.Value.ToString();
            ConfigSettings[IDX_FLOW2_LOW_THRESH].Content = nudLF1.Value.ToString();
            ConfigSettings[IDX_FLOW3_LOW_THRESH].Content = nudLF2.Value.ToString();
            ConfigSettings[IDX_FLOW4_LOW_THRESH].Content = nudLF3.Value.ToString();
            ConfigSettings[IDX_FLOW5_LOW_THRESH].Content = nudLF4.Value.ToString();
            ConfigSettings[IDX_FLOW6_LOW_THRESH].Content = nudLF5.Value.ToString();
            ConfigSettings[IDX_FLOW7_LOW_THRESH].Content = nudLF6.Value.ToString();
            ConfigSettings[IDX_FLOW8_LOW_THRESH].Content = nudLF7.Value.ToString();

            ConfigSettings[IDX_FLOW1_HIGH_THRESH].Content = nudHF0.Value.ToString();
            ConfigSettings[IDX_FLOW2_HIGH_THRESH].Content = nudHF1.Value.ToString();
            ConfigSettings[IDX_FLOW3_HIGH_THRESH].Content = nudHF2.Value.ToString();
            ConfigSettings[IDX_FLOW4_HIGH_THRESH].Content = nudHF3.Value.ToString();
            ConfigSettings[IDX_FLOW5_HIGH_THRESH].Content = nudHF4.Value.ToString();
            ConfigSettings[IDX_FLOW6_HIGH_THRESH].Content = nudHF5.Value.ToString();
            ConfigSettings[IDX_FLOW7_HIGH_THRESH].Content = nudHF6.Value.ToString();
            ConfigSettings[IDX_FLOW8_HIGH_THRESH].Content = nudHF7.Value.ToString();

            ConfigSettings[IDX_TEMP1_LOW_THRESH].Content = nudLT0.Value.ToString();
            ConfigSettings[IDX_TEMP2_LOW_THRESH].Content = nudLT1.Value.ToString();
            ConfigSettings[IDX_TEMP3_LOW_THRESH].Content = nudLT2.Value.ToString();
            ConfigSettings[IDX_TEMP4_LOW_THRESH].Content = nudLT3.Value.ToString();
            ConfigSettings[IDX_TEMP5_LOW_THRESH].Content = nudLT4.Value.ToString();
            ConfigSettings[IDX_TEMP6_LOW_THRESH].Content = nudLT5.Value.ToString();
            ConfigSettings[IDX_TEMP7_LOW_THRESH].Content = nudLT6.Value.ToString();
            ConfigSettings[IDX_TEMP8_LOW_THRESH].Content = nudLT7.Value.ToString();

            ConfigSettings[IDX_TEMP1_HIGH_THRESH].Content = nudHT0.Value.ToString();
            ConfigSettings[IDX_TEMP2_HIGH_THRESH].Content = nudHT1.Value.ToString();
            ConfigSettings[IDX_TEMP3_HIGH_THRESH].Content = nudHT2.Value.ToString();
            ConfigSettings[IDX_TEMP4_HIGH_THRESH].Content = nudHT3.Value.ToString();
            ConfigSettings[IDX_TEMP5_HIGH_THRESH].Content = nudHT4.Value.ToString();
            ConfigSettings[IDX_TEMP6_HIGH_THRESH].Content = nudHT5.Value.ToString();
            ConfigSettings[IDX_TEMP7_HIGH_THRESH].Content = nudHT6.Value.ToString();
            ConfigSettings[IDX_TEMP8_HIGH_THRESH].Content = nudHT7.Value.ToString();
        }

        /// <summary>
        /// Reverses saveConfig, setting the controls from the slots that handleXML has just read.
        /// Each hex slot must hold a valid byte, or Convert.ToByte throws. A number that fails
        /// TryParse becomes 0.
        /// </summary>
        private void loadConfig()
        {
            int i;
            decimal d;
            bool b;
            byte id;


            // Uses the same item layout as saveConfig: the item's position within its group of
            // four picks slots 0 to 3, and the sensor picks the bit.
            for (i = 0; i < checkedListBox1.Items.Count; i++)
            {
                //Decode Flow 4 Bits from the Flowmeter Config Encoding.
                switch (i)
                {
                    case 0:
                    case 4:
                    case 8:
                    case 12:
                    case 16:
                    case 20:
                    case 24:
                    case 28:
                        {
                            //parse config, set flow4
                            id = Convert.ToByte(ConfigSettings[0].Content, 16);
                            // For item 8 (sensor 3, flow high), 8 / 4 = 2, so bit 2 of slot 0 sets
                            // the check.
                            b = getBit(id, (i / 4));
                            checkedListBox1.SetItemChecked(i, b);
                        }
                        break;
                    case 1:
                    case 5:
                    case 9:
                    case 13:
                    case 17:
                    case 21:
                    case 25:
                    case 29:
                        {
                            //parse config, set temp4
                            id = Convert.ToByte(ConfigSettings[1].Content, 16);
                            b = getBit(id, ((i - 1) / 4));
                            checkedListBox1.SetItemChecked(i, b);
                        }
                        break;
                    case 2:
                    case 6:
                    case 10:
                    case 14:
                    case 18:
                    case 22:
                    case 26:
                    case 30:
                        {
                            //parse config, set flow3
                            id = Convert.ToByte(ConfigSettings[2].Content, 16);
                            b = getBit(id, ((i - 2) / 4));
                            checkedListBox1.SetItemChecked(i, b);
                        }
                        break;
                    case 3:
                    case 7:
                    case 11:
                    case 15:
                    case 19:
                    case 23:
                    case 27:
                    default:
                        {
                            //parse config, set temp3
                            id = Convert.ToByte(ConfigSettings[3].Content, 16);
                            b = getBit(id, ((i - 3) / 4));
                            checkedListBox1.SetItemChecked(i, b);
                        }
                        break;
                }
            }
            // Recomputes the four enable arrays from the checks that were just restored.
            handleAlarmEnableChecks();

            //Read Alarm Enable Config
            id = Convert.ToByte(ConfigSettings[4].Content, 16);
            // Items 0 to 7 of checkedListBox2 are read from bits 0 to 7 of slot 4.
            for (i = 0; i < (checkedListBox2.Items.Count / 2); i++)
            {
                b = getBit(id, i);
                checkedListBox2.SetItemChecked(i, b);
            }

            //Read Sensor Graph Config
            id = Convert.ToByte(ConfigSettings[5].Content, 16);
            // Items 8 to 15 are read from bits 0 to 7 of slot 5, and handleSeriesEnableChecks then
            // shows or hides the chart series to match.
            for (i = (checkedListBox2.Items.Count / 2); i < checkedListBox2.Items.Count; i++)
            {
                b = getBit(id, (i - 8));
                checkedListBox2.SetItemChecked(i, b);
            }
            handleSeriesEnableChecks();


            sessName = ConfigSettings[6].Content;

            // A count that fails to parse gives index 0, the first entry in cbUnits.
            int.TryParse(ConfigSettings[7].Content, out i);

            cbUnits.SelectedIndex = i;

            decimal.TryParse(ConfigSettings[8].Content, out d);

            // A NumericUpDown throws when given a value outside its Minimum and Maximum, and this
            // applies to every threshold below as well.
            nudColFreq.Value = d;

            bool.TryParse(ConfigSettings[9].Content, out b);

            checkBox1.Checked = b;

            // The sensor names have to be in place before editSensorHeaders and the deferred
            // legend update read them.
            gbS1.Text = ConfigSettings[IDX_SENSOR1_NAME].Content;
            gbS2.Text = ConfigSettings[IDX_SENSOR2_NAME].Content;
            gbS3.Text = ConfigSettings[IDX_SENSOR3_NAME].Content;
            gbS4.Text = ConfigSettings[IDX_SENSOR4_NAME].Content;
            gbS5.Text = ConfigSettings[IDX_SENSOR5_NAME].Content;
            gbS6.Text = ConfigSettings[IDX_SENSOR6_NAME].Content;
            gbS7.Text = ConfigSettings[16].Content;
            gbS8.Text = ConfigSettings[IDX_SENSOR8_NAME].Content;

            // The CSV header is rebuilt at once. The legends and the caption wait for the next
            // tmrLogger tick.
            editSensorHeaders();
            loadChartSeriesNames = true;
            updateSessionName = true;

            // Each assignment that changes a box's value fires nud_ValueChanged, which keeps the
            // alm threshold arrays in step.
            decimal.TryParse(ConfigSettings[IDX_FLOW1_LOW_THRESH].Content, out d);
            nudLF0.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW2_LOW_THRESH].Content, out d);
            nudLF1.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW3_LOW_THRESH].Content, out d);
            nudLF2.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW4_LOW_THRESH].Content, out d);
            nudLF3.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW5_LOW_THRESH].Content, out d);
            nudLF4.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW6_LOW_THRESH].Content, out d);
            nudLF5.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW7_LOW_THRESH].Content, out d);
            nudLF6.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW8_LOW_THRESH].Content, out d);
            nudLF7.Value = d;

            decimal.TryParse(ConfigSettings[IDX_FLOW1_HIGH_THRESH].Content, out d);
            nudHF0.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW2_HIGH_THRESH].Content, out d);
            nudHF1.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW3_HIGH_THRESH].Content, out d);
            nudHF2.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW4_HIGH_THRESH].Content, out d);
            nudHF3.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW5_HIGH_THRESH].Content, out d);
            nudHF4.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW6_HIGH_THRESH].Content, out d);
            nudHF5.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW7_HIGH_THRESH].Content, out d);
            nudHF6.Value = d;
            decimal.TryParse(ConfigSettings[IDX_FLOW8_HIGH_THRESH].Content, out d);
            nudHF7.Value = d;

            decimal.TryParse(ConfigSettings[IDX_TEMP1_LOW_THRESH].Content, out d);
            nudLT0.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP2_LOW_THRESH].Content, out d);
            nudLT1.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP3_LOW_THRESH].Content, out d);
            nudLT2.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP4_LOW_THRESH].Content, out d);
            nudLT3.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP5_LOW_THRESH].Content, out d);
            nudLT4.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP6_LOW_THRESH].Content, out d);
            nudLT5.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP7_LOW_THRESH].Content, out d);
            nudLT6.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP8_LOW_THRESH].Content, out d);
            nudLT7.Value = d;

            decimal.TryParse(ConfigSettings[IDX_TEMP1_HIGH_THRESH].Content, out d);
            nudHT0.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP2_HIGH_THRESH].Content, out d);
            nudHT1.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP3_HIGH_THRESH].Content, out d);
            nudHT2.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP4_HIGH_THRESH].Content, out d);
            nudHT3.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP5_HIGH_THRESH].Content, out d);
            nudHT4.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP6_HIGH_THRESH].Content, out d);
            nudHT5.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP7_HIGH_THRESH].Content, out d);
            nudHT6.Value = d;
            decimal.TryParse(ConfigSettings[IDX_TEMP8_HIGH_THRESH].Content, out d);
            nudHT7.Value = d;
        }


        /// <summary>
        /// Fills every settings slot with an empty Config named after what the slot holds.
        /// </summary>
        public void initCategories()
        {
            // Names for slots 0 to 9 in order. They also serve as XML element names, so renaming
            // one stops older files from loading.
            string[] names = { "FlowHighAlarms", "TempHighAlarms", "FlowLowAlarms", "TempLowAlarms", "AlarmEnables", "GraphEnables", "SessionName", "Units", "CollectionFrequency", "AudibleAlarm" };

            for (int i = 0; i < ConfigSettings.Length; i++)
            {
                // Slots 10 to 17 become Sensor1Name to Sensor8Name. From slot 18 on, the name is
                // built from the block of eight: slot 29 is 11 past 18, giving sensor 11 % 8 + 1 =
                // 4 and block 11 / 8 = 1, which is odd, so "Flow4HighThresh". Slot 35 gives
                // "Temp2LowThresh".
                if (i < IDX_SENSOR1_NAME)
                    ConfigSettings[i] = new Config(names[i]);
                else if (i < IDX_FLOW1_LOW_THRESH)
                    ConfigSettings[i] = new Config("Sensor" + (i - IDX_SENSOR1_NAME + 1) + "Name");
                else
                    ConfigSettings[i] = new Config(((i < IDX_TEMP1_LOW_THRESH) ? "Flow" : "Temp") + ((i - IDX_FLOW1_LOW_THRESH) % 8 + 1) + ((((i - IDX_FLOW1_LOW_THRESH) / 8) % 2 == 0) ? "LowThresh" : "HighThresh"));
            }
        }

        /// <summary>
        /// STR_WRITE writes the Content of every slot to the XML file at path; STR_READ reads it
        /// back. Returns 0, or 1 when the file cannot be written, read, or lacks a slot; a failed
        /// read leaves every slot as it was.
        /// </summary>
        public int handleXML(string mode, string path)
        {
            // Any exception is reported as 1. This covers IO and XML errors, and slots that are
            // still null before initCategories has run.
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

                if (mode == STR_WRITE)
                {
                    // Each slot becomes a child element of the root named after it, and doc.Save
                    // replaces any existing file.
                    System.Xml.XmlNode root = doc.AppendChild(doc.CreateElement(XML_ROOT));
                    foreach (Config slot in ConfigSettings)
                        root.AppendChild(doc.CreateElement(slot.Name)).InnerText = slot.Content ?? "";
                    doc.Save(path);
                    return 0;
                }

                // Any mode other than STR_WRITE reads.
                doc.Load(path);
                // Each slot is looked up by path under the root; extra elements in the file are
                // ignored.
                System.Xml.XmlNode[] nodes = ConfigSettings.Select(slot => doc.SelectSingleNode("/" + XML_ROOT + "/" + slot.Name)).ToArray();
                // A missing element aborts the read before any slot changes, so a read either
                // updates every slot or none.
                if (nodes.Contains(null))
                    return 1;
                for (int i = 0; i < nodes.Length; i++)
                    ConfigSettings[i].Content = nodes[i].InnerText;
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        private bool getBit(byte b, int pos)
        {
            // For b = 0x05, pos 0 and pos 2 give true, and pos 1 gives false.
            return (b & (1 << pos)) != 0;
        }

        private string sensorName(int k)
        {
            // The search covers nested controls. For k from 0 to 7 it looks for gbS1 to gbS8, and
            // indexing [0] throws if that box does not exist.
            return Controls.Find("gbS" + (k + 1), true)[0].Text;
        }

        /// <summary>
        /// The readings in the units chosen in cbUnits: Imperial shows flow in US gal/min and
        /// temperature in F.
        /// </summary>
        private float shownFlow(int k)
        {
            // 0.264172 converts litres to US gallons, so 10 L/min shows as about 2.64 gal/min.
            return (units == "Imperial") ? Flow[k] * 0.264172f : Flow[k];
        }

        private float shownTemp(int k)
        {
            // Celsius to Fahrenheit: 25 becomes 25 * 9 / 5 + 32 = 77.
            return (units == "Imperial") ? Temp[k] * 9 / 5 + 32 : Temp[k];
        }

        /// <summary>
        /// An alarm is enabled when its sensor's alarm enable (checkedListBox2 items 0-7) and its
        /// own item in checkedListBox1 are both checked.
        /// </summary>
        public void handleAlarmEnableChecks()
        {
            // For sensor k = 2, item 2 of checkedListBox2 gates items 8 to 11 of checkedListBox1.
            for (int k = 0; k < 8; k++)
            {
                bool sensorOn = checkedListBox2.GetItemChecked(k);
                flow_high_enabled[k] = sensorOn && checkedListBox1.GetItemChecked(4 * k);
                temp_high_enabled[k] = sensorOn && checkedListBox1.GetItemChecked(4 * k + 1);
                flow_low_enabled[k] = sensorOn && checkedListBox1.GetItemChecked(4 * k + 2);
                temp_low_enabled[k] = sensorOn && checkedListBox1.GetItemChecked(4 * k + 3);
            }
        }

        public void handleSeriesEnableChecks()
        {
            // Item k + 8 of checkedListBox2 shows or hides series k in both charts, so the series
            // must be in sensor order.
            for (int k = 0; k < 8; k++)
                chart1.Series[k].Enabled = chart2.Series[k].Enabled = checkedListBox2.GetItemChecked(k + 8);
        }

        public void editSensorHeaders()
        {
            // Sensor 1 fills entries 3 and 4, and sensor 8 fills entries 17 and 18.
            for (int k = 0; k < 8; k++)
            {
                csvHeader[3 + 2 * k] = sensorName(k) + " Temp";
                csvHeader[4 + 2 * k] = sensorName(k) + " Flow";
            }
        }

        private void TxtDisplayVals_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the key as handled discards the character, so the reading boxes cannot be
            // typed into.
            e.Handled = true;
        }

        private void gBSession_Paint(object sender, PaintEventArgs e)
        {
            // The caption height sets where the top border runs, so the line passes through the
            // middle of the caption.
            GroupBox box = (GroupBox)sender;
            Size caption = TextRenderer.MeasureText(box.Text, box.Font);

            // Clears to the box's own background color before drawing, so the default frame does
            // not show.
            e.Graphics.Clear(box.BackColor);
            using (Pen pen = new Pen(Color.SteelBlue))
            {
                // With a 16-pixel caption, the frame starts at y = 8 and covers the rest of the
                // box.
                e.Graphics.DrawRectangle(pen, 0, caption.Height / 2, box.Width - 1, box.Height - caption.Height / 2 - 1);
            }
            // The caption text is drawn over the border with the background color behind it, which
            // hides the line where the caption sits.
            TextRenderer.DrawText(e.Graphics, box.Text, box.Font, new Point(6, 0), Color.SteelBlue, box.BackColor);
        }

        /// <summary>
        /// The box's name gives the threshold and the sensor index: nudHF3 is the Flow High
        /// threshold of sensor 4.
        /// </summary>
        private void nud_ValueChanged(object sender, EventArgs e)
        {
            // Box names must be "nud", two letters and a single digit.
            NumericUpDown nud = (NumericUpDown)sender;
            float[] thresholds;

            // Any letters other than HF, LF or HT fall through to the low temperature thresholds.
            switch (nud.Name.Substring(3, 2))
            {
                case "HF": thresholds = almHighFlow; break;
                case "LF": thresholds = almLowFlow; break;
                case "HT": thresholds = almHighTemp; break;
                default: thresholds = almLowTemp; break;
            }
            // Name[5] is the sensor digit; for nudLT7 it selects index 7 of almLowTemp.
            thresholds[nud.Name[5] - '0'] = (float)nud.Value;
        }

        // ItemCheck comes before the check changes, so the next tmrLogger tick applies it.
        private void checkedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Only raises the flag, so several check changes in one interval are applied together.
            checksChanged = true;
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Only alarms that change after this point beep.
            alm_audible = checkBox1.Checked;
        }

        private void cbUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo text is used as it stands; shownFlow and shownTemp test it against
            // "Imperial".
            units = cbUnits.Text;
        }

        private void nudColFreq_ValueChanged(object sender, EventArgs e)
        {
            // Retimes the chart timer right away; 0.5 gives 500 ms.
            collection_freq = (int)(nudColFreq.Value * MILLSEC);
            tmrPreSesStart.Interval = collection_freq;
        }

        private void tmrLogger_Tick(object sender, EventArgs e)
        {
            // Pending check changes are applied first, so this tick's alarm tests use the new
            // enables.
            if (checksChanged)
            {
                checksChanged = false;
                handleAlarmEnableChecks();
                handleSeriesEnableChecks();
            }

            // Cleared before the loop so that it reflects only this tick's alarms.
            any_alm_set = false;
            for (int k = 0; k < 8; k++)
            {
                float flow = shownFlow(k);
                float temp = shownTemp(k);

                // The text boxes are found by name each tick and show two decimals, for example
                // 12.5 as "12.50".
                Controls.Find("txtFlow" + k, true)[0].Text = flow.ToString("F2");
                Controls.Find("txtTemp" + k, true)[0].Text = temp.ToString("F2");

                // The tests are strict: with a high threshold of 10, a flow of 10.5 sets the alarm
                // but exactly 10 does not.
                checkAlarm(k, "Flow High", flow_high_enabled, flow_high_set, last_flow_high_set, flow, almHighFlow[k], flow > almHighFlow[k]);
                checkAlarm(k, "Temp High", temp_high_enabled, temp_high_set, last_temp_high_set, temp, almHighTemp[k], temp > almHighTemp[k]);
                checkAlarm(k, "Flow Low", flow_low_enabled, flow_low_set, last_flow_low_set, flow, almLowFlow[k], flow < almLowFlow[k]);
                checkAlarm(k, "Temp Low", temp_low_enabled, temp_low_set, last_temp_low_set, temp, almLowTemp[k], temp < almLowTemp[k]);
            }

            // Deferred updates, raised by loadConfig or the rename, are applied here on the timer
            // tick.
            if (updateSessionName)
            {
                gbSession.Text = sessName;
                updateSessionName = false;
            }

            if (loadChartSeriesNames)
            {
                for (int k = 0; k < 8; k++)
                    chart1.Series[k].LegendText = chart2.Series[k].LegendText = sensorName(k);
                loadChartSeriesNames = false;
            }

            // Because of the else-if, a window cannot start and end on the same tick, so LOGGING
            // always lasts at least one tick.
            if ((SESSION_STATE == STATE.WAITING) && (DateTime.Now >= logStart))
            {
                his_start = true;
                SESSION_STATE = STATE.LOGGING;
            }
            else if ((SESSION_STATE == STATE.LOGGING) && (DateTime.Now >= logEnd))
            {
                // Leaving LOGGING writes the CSV, whether logEnd arrived or btnStop_Click moved it
                // to DateTime.MinValue.
                his_start = false;
                SESSION_STATE = STATE.IDLE;
                writeHistoryLog();
            }
            // Shows the state name, such as WAITING.
            lblState.Text = SESSION_STATE.ToString();
        }

        /// <summary>
        /// Sets one alarm from its enable and whether the shown value is beyond its threshold. A
        /// change from the last reported state gives one notice, and a beep when audible.
        /// </summary>
        private void checkAlarm(int k, string which, bool[] enabled, bool[] set, bool[] last, float value, float threshold, bool beyond)
        {
            // Disabling an alarm clears its state, which then gives a "cleared" notice.
            set[k] = enabled[k] && beyond;
            any_alm_set |= set[k];

            // A notice reads, for example, "Pump Flow High set: 12.30 (threshold 10)".
            if (set[k] != last[k])
            {
                popAlm.addAlarm(sensorName(k) + " " + which + (set[k] ? " set: " : " cleared: ") + value.ToString("F2") + " (threshold " + threshold + ")");
                if (alm_audible)
                    System.Media.SystemSounds.Beep.Play();
                // Recording the reported state stops the same notice from repeating on later
                // ticks.
                last[k] = set[k];
            }
        }

        private void tmrPreSesStart_Tick(object sender, EventArgs e)
        {
            // Runs every collection_freq milliseconds. It adds one flow point to chart1 and one
            // temperature point to chart2 for each sensor, all sharing the same X.
            numChartPts++;
            for (int k = 0; k < 8; k++)
            {
                addChartPoint(chart1.Series[k], shownFlow(k));
                addChartPoint(chart2.Series[k], shownTemp(k));
            }
        }

        private void addChartPoint(Series series, float value)
        {
            // Once a series holds MAX_CHART_PTS points, each new point removes the oldest one. At
            // one point per second, that keeps the last ten minutes.
            series.Points.AddXY(numChartPts, value);
            if (series.Points.Count > MAX_CHART_PTS)
                series.Points.RemoveAt(0);
        }

        private void cbGraphView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 shows both charts, 1 shows only chart1, and 2 shows only chart2.
            chart1.Visible = (cbGraphView.SelectedIndex != 2);
            chart2.Visible = (cbGraphView.SelectedIndex != 1);
        }

        private void trmZoom_Tick(object sender, EventArgs e)
        {
            // The returned counts are stored so that each chart's pause carries over to the next
            // tick.
            chart1PauseCts = zoomPause(chart1, chart1PauseCts);
            chart2PauseCts = zoomPause(chart2, chart2PauseCts);
        }

        /// <summary>
        /// Counts the ticks that a chart stays zoomed. After ZOOM_PAUSE_TICKS its zoom is reset,
        /// so that it follows live data again.
        /// </summary>
        private int zoomPause(Chart chart, int count)
        {
            // Only the X axis of the first chart area is watched.
            AxisScaleView view = chart.ChartAreas[0].AxisX.ScaleView;

            // When the chart is not zoomed, the count goes back to 0, so the pause starts fresh at
            // the next zoom.
            if (!view.IsZoomed)
                return 0;
            // The count runs from 1 to 29. On the 30th zoomed tick, ++count reaches
            // ZOOM_PAUSE_TICKS and the zoom is reset.
            if (++count < ZOOM_PAUSE_TICKS)
                return count;
            // An argument of 0 undoes every stored zoom level and not just the last one.
            view.ZoomReset(0);
            return 0;
        }

        /// <summary>
        /// Writes csvHeader, then the last ptsCollecedDurHisLog samples of the ring, the newest
        /// just before datPtr, to filename. A write error is shown the first time only.
        /// </summary>
        private void writeHistoryLog()
        {
            // The arrays are listed in sensor order so that index k matches csvHeader's pair for
            // sensor k.
            float[][] temps = { Temp0, Temp1, Temp2, Temp3, Temp4, Temp5, Temp6, Temp7 };
            float[][] flows = { Flow0, Flow1, Flow2, Flow3, Flow4, Flow5, Flow6, Flow7 };

            try
            {
                // The file is overwritten. A null or bad filename throws, and the handler below
                // catches it.
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(filename))
                {
                    file.WriteLine(string.Join(",", csvHeader));
                    // The count is capped at the ring size, so at most one full ring of 259200
                    // rows is written, oldest first.
                    for (long n = Math.Min(ptsCollecedDurHisLog, Stamp.Length); n > 0; n--)
                    {
                        // Walks back from datPtr with wraparound: if datPtr is 5 and n is 7, p =
                        // (5 - 7 + 259200) % 259200 = 259198, and the last row, n = 1, is index 4.
                        long p = (datPtr - n + Stamp.Length) % Stamp.Length;
                        StringBuilder row = new StringBuilder(sessName + "," + logStart.ToString("yyyy-MM-dd") + "," + Stamp[p].ToString("yyyy-MM-dd HH:mm:ss"));
                        for (int k = 0; k < 8; k++)
                            row.Append(FormattableString.Invariant($",{temps[k][p]},{flows[k][p]}"));
                        file.WriteLine(row);
                    }
                }
                // Reached only when every row was written without an exception.
                history_collected = true;
            }
            catch (Exception ex)
            {
                if (!logErr_1stDis)
                {
                    logErr_1stDis = true;
                    MessageBox.Show("The history log could not be written: " + ex.Message, "History Log");
                }
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // Joins the day from each date picker with the time of day from its time picker.
            DateTime start = datePicker1.Value.Date + TimePicker1.Value.TimeOfDay;
            DateTime end = datePicker2.Value.Date + TimePicker2.Value.TimeOfDay;

            // A window that ends at or before its start is refused, and the state stays as it was.
            if (end <= start)
            {
                MessageBox.Show("The end of the history log must come after its start.", "History Log");
                return;
            }
            // Cancelling the dialog returns before filename or the state change.
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv" })
            {
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                filename = dlg.FileName;
            }
            // The tick compares logStart and logEnd with DateTime.Now, so logging begins on the
            // first tick at or after logStart.
            logStart = start;
            logEnd = end;
            SESSION_STATE = STATE.WAITING;
        }

        // A waiting log is cancelled. A running one ends on the next tick, which writes the file.
        private void btnStop_Click(object sender, EventArgs e)
        {
            // In WAITING nothing has been logged, so the state simply returns to IDLE without
            // writing a file.
            if (SESSION_STATE == STATE.WAITING)
                SESSION_STATE = STATE.IDLE;
            // In LOGGING, DateTime.MinValue makes the next tick see that the end has passed, so it
            // writes the file and goes IDLE.
            logEnd = DateTime.MinValue;
        }

        private void btnSessName_Click(object sender, EventArgs e)
        {
            // Names that are blank or only spaces are ignored, and the name is trimmed before use.
            if ((sessNameEntry.ShowDialog(this) == DialogResult.OK) && (sessNameEntry.txtSessName.Text.Trim() != ""))
            {
                sessName = sessNameEntry.txtSessName.Text.Trim();
                updateSessionName = true;
            }
        }

        private void btnSaveConfig_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "Settings (*.xml)|*.xml" })
            {
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                // The slots are filled from the current controls before writing, so the file
                // matches what is on screen.
                saveConfig();
                // Write failures from handleXML are reported here; a failed load in
                // btnLoadConfig_Click shows no message.
                if (handleXML(STR_WRITE, dlg.FileName) != 0)
                    MessageBox.Show("The settings could not be saved to " + dlg.FileName, "Settings");
            }
        }

        private void btnLoadConfig_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Settings (*.xml)|*.xml" })
            {
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                // The flag stays set after the load, so a later initConfig call reads this path
                // again.
                loadcfgfilepath = dlg.FileName;
                bloadConfig = true;
                initConfig();
            }
        }
    }

}
