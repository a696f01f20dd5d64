/*
 * Exercises a SessionControl that has no device behind it. It covers settings saved to XML and
 * loaded into another session, the refusal of other files, alarm enabling, the two charts' rolling
 * series and names, the zoom pause, and the CSV written when a timed log window ends. Private
 * members are reached by name through Reach, and most changes are checked after a tmrLogger_Tick
 * fired by hand.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;

namespace FlowmeterLogger.Tests
{
    public class SessionControlTests
    {
        /// <summary>
        /// Opens a session as the main window does, but without giving it a device's arrays.
        /// </summary>
        private static SessionControl NewSession()
        {
            SessionControl sc = new SessionControl();
            sc.SessionInitialize("OPEN");
            return sc;
        }

        private static void Check(SessionControl sc, string list, int item, bool on)
        {
            Reach.Get<CheckedListBox>(sc, list).SetItemChecked(item, on);
        }

        /// <summary>
        /// Returns the checked state of every item in order, so that two lists can be compared.
        /// </summary>
        private static bool[] Checks(SessionControl sc, string list)
        {
            CheckedListBox box = Reach.Get<CheckedListBox>(sc, list);
            return Enumerable.Range(0, box.Items.Count).Select(box.GetItemChecked).ToArray();
        }

        [Fact]
        public void SavedSettings_LoadIntoAnotherSession_AndTakeEffectThere()
        {
            string path = Path.GetTempFileName();
            using (SessionControl saved = NewSession())
            using (SessionControl loaded = NewSession())
            {
                Check(saved, "checkedListBox1", 9, true);
                Check(saved, "checkedListBox1", 31, true);
                Check(saved, "checkedListBox2", 2, false);
                Check(saved, "checkedListBox2", 13, false);
                Reach.Get<GroupBox>(saved, "gbS7").Text = "Chiller";
                Reach.Get<NumericUpDown>(saved, "nudHT7").Value = 55;
                Reach.Get<NumericUpDown>(saved, "nudLF0").Value = 3;
                Reach.Get<NumericUpDown>(saved, "nudColFreq").Value = 5;
                saved.sessName = "Line A";
                saved.saveConfig();
                // saveConfig is called before the WRITE, and handleXML returns 0 when the file has
                // been written.
                Assert.Equal(0, saved.handleXML("WRITE", path));

                loaded.loadcfgfilepath = path;
                loaded.bloadConfig = true;
                loaded.initConfig();
                // Loading takes the path, the bloadConfig flag and a call to initConfig. The
                // loaded values are then checked after a logger tick.
                Reach.Fire(loaded, "tmrLogger_Tick");
                Assert.Equal(Checks(saved, "checkedListBox1"), Checks(loaded, "checkedListBox1"));
                Assert.Equal(Checks(saved, "checkedListBox2"), Checks(loaded, "checkedListBox2"));
                Assert.Equal("Chiller", Reach.Get<GroupBox>(loaded, "gbS7").Text);
                Assert.Equal(55, Reach.Get<NumericUpDown>(loaded, "nudHT7").Value);
                Assert.Equal(3f, loaded.almLowFlow[0]);
                // A collection frequency of 5 in nudColFreq becomes 5000 in collection_freq.
                Assert.Equal(5000, loaded.collection_freq);
                Assert.True(loaded.temp_low_enabled[7]);
                Assert.False(loaded.temp_high_enabled[2]);
                Assert.Equal("Line A", Reach.Get<GroupBox>(loaded, "gbSession").Text);
                Assert.Equal("Chiller Temp", loaded.csvHeader[15]);
                // Columns 15 and 16 of the CSV header take sensor 7's new name, followed by Temp
                // and Flow.
                Assert.Equal("Chiller Flow", loaded.csvHeader[16]);
            }
        }

        [Fact]
        public void AFileThatIsNoSettingsFile_IsRefused_AndLeavesTheSessionAsItWas()
        {
            string path = Path.GetTempFileName();
            using (SessionControl sc = NewSession())
            {
                File.WriteAllText(path, "<FlowmeterLoggerSettings><SessionName>x</SessionName></FlowmeterLoggerSettings>");
                // A settings root without its other entries, and plain text, both give a nonzero
                // result.
                Assert.NotEqual(0, sc.handleXML("READ", path));
                File.WriteAllText(path, "NUM FLOW TEMP");
                Assert.NotEqual(0, sc.handleXML("READ", path));
                sc.loadcfgfilepath = path;
                sc.bloadConfig = true;
                sc.initConfig();
                // After the failed load the defaults remain: every item of checkedListBox2 is
                // checked and gbS1 is still Sensor 1.
                Assert.All(Checks(sc, "checkedListBox2"), Assert.True);
                Assert.Equal("Sensor 1", Reach.Get<GroupBox>(sc, "gbS1").Text);
            }
        }

        [Fact]
        public void AnAlarm_SetsOnlyWhenItsSensorsAlarmsAreOn()
        {
            using (SessionControl sc = NewSession())
            {
                sc.Flow[6] = 50;
                sc.Temp[0] = 5;
                Check(sc, "checkedListBox1", 24, true);
                Check(sc, "checkedListBox1", 3, true);
                Check(sc, "checkedListBox2", 6, false);
                Reach.Get<NumericUpDown>(sc, "nudHF6").Value = 10;
                Reach.Get<NumericUpDown>(sc, "nudLT0").Value = 10;
                Reach.Fire(sc, "tmrLogger_Tick");
                // Item 24 with a threshold of 10 under flow 50 would set channel 6's flow-high
                // alarm, but unchecking item 6 of checkedListBox2 stops it. Channel 0's
                // low-temperature alarm, checked and with 5 under 10, does set.
                Assert.False(sc.flow_high_set[6]);
                Assert.True(sc.temp_low_set[0]);
            }
        }

        [Fact]
        public void ChartTicks_AddTheShownValuesToTheEnabledSeries_NamedAfterTheirSensors()
        {
            using (SessionControl sc = NewSession())
            {
                Chart flows = Reach.Get<Chart>(sc, "chart1");
                Chart temps = Reach.Get<Chart>(sc, "chart2");
                int bound = Reach.Get<int>(sc, "MAX_CHART_PTS");
                sc.Flow[4] = 12.5f;
                sc.Temp[4] = 30f;
                // bound + 1 ticks add points at X = 1 through bound + 1. The series keeps only
                // bound of them and drops X = 1, so the first point left has X = 2.
                for (int i = 0; i <= bound; i++)
                    Reach.Fire(sc, "tmrPreSesStart_Tick");
                Assert.Equal(bound, flows.Series[4].Points.Count);
                Assert.Equal(2, flows.Series[4].Points[0].XValue);
                Assert.Equal(12.5, flows.Series[4].Points[bound - 1].YValues[0]);
                Assert.Equal(30, temps.Series[4].Points[bound - 1].YValues[0]);

                Check(sc, "checkedListBox2", 12, false);
                Reach.Get<GroupBox>(sc, "gbS5").Text = "Boiler";
                // The flag makes the next logger tick reapply the series enables and names.
                Reach.Set(sc, "loadChartSeriesNames", true);
                Reach.Fire(sc, "tmrLogger_Tick");
                Assert.False(flows.Series[4].Enabled);
                Assert.False(temps.Series[4].Enabled);
                Assert.True(flows.Series[3].Enabled);
                // gbS5's name becomes the legend of series 4 in the temperature chart.
                Assert.Equal("Boiler", temps.Series[4].LegendText);
            }
        }

        [Fact]
        public void AZoomedChart_IsResetAfterTheZoomPause_AndNotBefore()
        {
            using (SessionControl sc = NewSession())
            {
                AxisScaleView view = Reach.Get<Chart>(sc, "chart1").ChartAreas[0].AxisX.ScaleView;
                int pause = Reach.Get<int>(sc, "ZOOM_PAUSE_TICKS");
                view.Zoom(2, 8);
                // pause - 1 ticks leave the zoom in place. The next tick resets it and clears
                // chart1PauseCts.
                for (int i = 1; i < pause; i++)
                    Reach.Fire(sc, "trmZoom_Tick");
                Assert.True(view.IsZoomed);
                Reach.Fire(sc, "trmZoom_Tick");
                Assert.False(view.IsZoomed);
                Assert.Equal(0, sc.chart1PauseCts);
            }
        }

        [Fact]
        public void AFinishedLogWindow_WritesTheHeaderAndTheCountedSamples_InRingOrder()
        {
            string path = Path.GetTempFileName();
            using (SessionControl sc = NewSession())
            {
                // A ring of ten samples: slot i holds flow i and temperature 100 + i.
                DateTime first = new DateTime(2026, 12, 1, 8, 0, 0);
                sc.Stamp = Enumerable.Range(0, 10).Select(i => first.AddSeconds(i)).ToArray();
                sc.Flow0 = Enumerable.Range(0, 10).Select(i => (float)i).ToArray();
                sc.Temp0 = Enumerable.Range(100, 10).Select(i => (float)i).ToArray();
                // With datPtr at 2 and five samples counted in a ten-slot ring, the log starts at
                // (2 - 5 + 10) % 10 = 7 and reads slots 7, 8, 9, 0, 1.
                sc.datPtr = 2;
                sc.ptsCollecedDurHisLog = 5;
                sc.sessName = "Line C";
                sc.filename = path;
                sc.SESSION_STATE = SessionControl.STATE.WAITING;
                // The window began two minutes ago and ended one minute ago, so it is already over
                // before the first tick.
                Reach.Set(sc, "logStart", DateTime.Now.AddMinutes(-2));
                Reach.Set(sc, "logEnd", DateTime.Now.AddMinutes(-1));
                Reach.Fire(sc, "tmrLogger_Tick");
                // The first tick of a window that has passed starts history collection. The second
                // tick writes the file and returns the session to IDLE.
                Assert.True(sc.his_start);
                Reach.Fire(sc, "tmrLogger_Tick");

                Assert.Equal(SessionControl.STATE.IDLE, sc.SESSION_STATE);
                string[] lines = File.ReadAllLines(path);
                Assert.Equal(string.Join(",", sc.csvHeader), lines[0]);
                // Column 4 is flow, so slots 7, 8, 9, 0, 1 give these flows.
                Assert.Equal(new[] { 7, 8, 9, 0, 1 }, lines.Skip(1).Select(l => int.Parse(l.Split(',')[4])));
                // A row holds the session name, the log start's date, the sample stamp,
                // temperature 107, and then flow 7.
                Assert.StartsWith("Line C," + DateTime.Now.AddMinutes(-2).ToString("yyyy-MM-dd") + ",2026-12-01 08:00:07,107,7,", lines[1]);
            }
        }

        [Fact]
        public void AWaitingLogThatIsStopped_WritesNothing()
        {
            // The name is fresh and never created here, so the file's absence shows that nothing
            // was written.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            using (SessionControl sc = NewSession())
            {
                sc.filename = path;
                sc.SESSION_STATE = SessionControl.STATE.WAITING;
                Reach.Set(sc, "logStart", DateTime.Now.AddMinutes(-1));
                // After Stop, the tick leaves the session IDLE and creates no file.
                Reach.Fire(sc, "btnStop_Click");
                Reach.Fire(sc, "tmrLogger_Tick");
                Assert.Equal(SessionControl.STATE.IDLE, sc.SESSION_STATE);
                Assert.False(File.Exists(path));
            }
        }
    }
}
