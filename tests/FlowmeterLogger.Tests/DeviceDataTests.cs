/*
 * Checks DeviceData on its own and over a socket. It covers how tcpParser keeps readings, how a
 * history tick stores or misses a sample, the fake history ring, offline counting after the device
 * hangs up, and the alarm message sent to the device.
 */
using System;
using Xunit;

namespace FlowmeterLogger.Tests
{
    public class DeviceDataTests
    {
        [Fact]
        public void TcpParser_LeavesTheReadings_ForAnUnclosedTagOrANumThatIsNoChannel()
        {
            DeviceData dev = new DeviceData();
            dev.tcpParser("<MAC>AA</MAC><NUM>1</NUM><TEMP>20.5</TEMP><FLOW>3.25</FLOW>");
            // The second message lacks its closing FLOW tag and the third names channel 8, so
            // neither replaces channel 1's 3.25 and 20.5.
            dev.tcpParser("<MAC>AA</MAC><NUM>1</NUM><TEMP>99</TEMP><FLOW>99</FLOW");
            dev.tcpParser("<MAC>AA</MAC><NUM>8</NUM><TEMP>99</TEMP><FLOW>99</FLOW>");
            Assert.Equal(3.25f, dev.cur_flow[1]);
            Assert.Equal(20.5f, dev.cur_temp[1]);
            Assert.Equal("AA", dev.mac_addr);
        }

        [Fact]
        public void AHistoryTick_StoresTheReadingsAfterAMessage_AndCountsAnOfflineTickOtherwise()
        {
            DeviceData dev = new DeviceData();
            System.Timers.Timer source = new System.Timers.Timer(1000);
            dev.tcpParser("<MAC>AA</MAC><NUM>0</NUM><TEMP>30</TEMP><FLOW>7.5</FLOW>");
            dev.isConnected = true;
            // A tick after a message stores slot 0, moves datPtr to 1 and raises new_data.
            Reach.Call(dev, "OnTimedEvent", source, null);
            Assert.Equal(7.5f, dev.Flow0[0]);
            Assert.Equal(30f, dev.Temp0[0]);
            Assert.True((DateTime.Now - dev.Stamp[0]).TotalSeconds < 5);
            Assert.Equal(1, dev.datPtr);
            Assert.True(dev.new_data);

            // A tick with no message since the last one counts one offline tick, zeroes the live
            // flow and stores nothing, so datPtr stays at 1.
            Reach.Call(dev, "OnTimedEvent", source, null);
            Assert.Equal(1, dev.offLineTime);
            Assert.Equal(0f, dev.cur_flow[0]);
            Assert.Equal(1, dev.datPtr);
        }

        [Fact]
        public void PopulateFakeHistory_LeavesTheRingFull_WithWritingAtSlotZero()
        {
            DeviceData dev = new DeviceData();
            dev.populateFakeHistory();
            Assert.True(dev.hisArrsFull);
            Assert.Equal(0, dev.datPtr);
            Assert.Equal(1, dev.hisStartPtr);
            // Stamps are one second apart, so the last slot's stamp is the first plus Length - 1
            // seconds.
            Assert.Equal(dev.Stamp[0].AddSeconds(dev.Stamp.Length - 1), dev.Stamp[dev.Stamp.Length - 1]);
        }

        [Fact]
        public void ADeviceThatClosesTheConnection_CountsAsOffline()
        {
            using (LoggerOnFakeFlowmeter logger = new LoggerOnFakeFlowmeter())
            {
                logger.Send(0, "7.5", "30");
                Reach.Get<System.Net.Sockets.Socket>(logger, "meter").Close();
                // Once the fake meter's socket is closed, offLineTime must reach 2.
                Reach.WaitFor(() => logger.Device.offLineTime == 2);
            }
        }

        [Fact]
        public void SendAlarmMsg_SendsTheAlarmStateToTheDevice()
        {
            using (LoggerOnFakeFlowmeter logger = new LoggerOnFakeFlowmeter())
            {
                logger.Device.sendAlarmMsg(true);
                Assert.Equal("<ALARM>1</ALARM>", logger.Receive());
                logger.Device.sendAlarmMsg(false);
                Assert.Equal("<ALARM>0</ALARM>", logger.Receive());
            }
        }
    }
}
