/*
 * Drives the main window, the About box and an open session against a fake flowmeter. It covers
 * device listing, the readings and units a session shows, session naming and closing, and how a
 * flow-high alarm is noticed and forwarded to the device.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FlowmeterLogger.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void About_ShowsTheVersionItIsGiven_AndTheCopyright()
        {
            using (About about = new About("Flowmeter Logger version 1.2.3"))
            {
                about.Show();
                string text = Reach.Get<TextBox>(about, "textBox1").Text;
                Assert.StartsWith("Flowmeter Logger version 1.2.3", text);
                Assert.Contains("Copyright", text);
            }
        }

        [Fact]
        public void AHeardDevice_IsListedOnceWithItsIpAndMac_AndHoldsTheSentReadings()
        {
            using (LoggerOnFakeFlowmeter logger = new LoggerOnFakeFlowmeter())
            {
                logger.Send(5, "42.5", "18.25");
                // The row appears only after the main timer has seen the MAC. The second message
                // and the extra tick must not add another row.
                Reach.WaitFor(() => logger.Frm.lvDevices.Items.Count == 1);
                logger.Send(5, "43.5", "18.5");
                Reach.Fire(logger.Frm, "tmrMain_Tick");

                // The cells follow the columns: the name derived from the first configured
                // address, then the IP, then the MAC.
                Assert.Equal(new[] { "Flowmeter 1", "127.0.0.1", LoggerOnFakeFlowmeter.MAC }, logger.Frm.lvDevices.Items.Cast<ListViewItem>().Single().SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                Assert.Equal(18.5f, logger.Device.cur_temp[5]);
                // Channel 5 keeps its latest temperature, and channel 4, which was never sent,
                // reads 0.
                Assert.Equal(0f, logger.Device.cur_flow[4]);
            }
        }

        [Fact]
        public void AnOpenSession_ShowsTheReadingsInTheChosenUnitsAndItsName_AndClosesWithItsTab()
        {
            using (LoggerOnFakeFlowmeter logger = new LoggerOnFakeFlowmeter())
            {
                logger.Send(2, "100", "25");
                SessionControl sc = logger.OpenSession();
                Assert.Equal(LoggerOnFakeFlowmeter.MAC, Reach.Get<Label>(sc, "lblMac").Text);
                Reach.Fire(sc, "tmrLogger_Tick");
                // A logger tick shows the readings with two decimals.
                Assert.Equal("100.00", Reach.Get<TextBox>(sc, "txtFlow2").Text);
                Assert.Equal("25.00", Reach.Get<TextBox>(sc, "txtTemp2").Text);

                logger.Send(2, "50", "10");
                Reach.Get<ComboBox>(sc, "cbUnits").SelectedIndex = 1;
                sc.sessName = "Line A";
                sc.updateSessionName = true;
                Reach.Fire(sc, "tmrLogger_Tick");
                // Unit choice 1 converts both readings: flow 50 shows as 13.21 and temperature 10
                // as 50.00. The name set through updateSessionName appears on the same tick.
                Assert.Equal("13.21", Reach.Get<TextBox>(sc, "txtFlow2").Text);
                Assert.Equal("50.00", Reach.Get<TextBox>(sc, "txtTemp2").Text);
                Assert.Equal("Line A", Reach.Get<GroupBox>(sc, "gbSession").Text);

                Reach.Fire(logger.Frm, "btnCloseSession_Click");
                // Closing the selected tab closes the session and leaves no tabs.
                Assert.False(sc.is_initalized);
                Assert.Empty(Reach.Get<TabControl>(logger.Frm, "tabSessions").TabPages);
            }
        }

        [Fact]
        public void AFlowHighAlarm_GivesOneNoticePerChange_AndItsStateReachesTheDevice()
        {
            using (LoggerOnFakeFlowmeter logger = new LoggerOnFakeFlowmeter())
            {
                logger.Send(1, "80", "20");
                SessionControl sc = logger.OpenSession();
                TextBox notices = Reach.Get<frmPopupAlm>(sc, "popAlm").txtAlarms;
                NumericUpDown threshold = Reach.Get<NumericUpDown>(sc, "nudHF1");
                // Item 4 switches on the alarm watched against nudHF1. With flow 80 over a
                // threshold of 70, the alarm sets.
                Reach.Get<CheckedListBox>(sc, "checkedListBox1").SetItemChecked(4, true);
                threshold.Value = 70;
                Reach.Fire(sc, "tmrLogger_Tick");
                Reach.Fire(sc, "tmrLogger_Tick");
                Assert.True(sc.any_alm_set);
                Assert.Contains("Flow High set", notices.Text);
                // Two ticks with the alarm still set give one notice line, not two.
                Assert.Single(notices.Lines, l => l != "");
                Reach.Fire(logger.Frm, "tmrMain_Tick");
                // The main tick passes the session's alarm to the device as an ALARM message.
                Assert.Equal("<ALARM>1</ALARM>", logger.Receive());

                threshold.Value = 90;
                Reach.Fire(sc, "tmrLogger_Tick");
                Assert.False(sc.any_alm_set);
                // A threshold of 90, above flow 80, clears the alarm and adds the second notice
                // line.
                Assert.Contains("Flow High cleared", notices.Lines[1]);
                Reach.Fire(logger.Frm, "tmrMain_Tick");
                Assert.Equal("<ALARM>0</ALARM>", logger.Receive());
            }
        }
    }
}
