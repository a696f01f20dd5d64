/*
 * Runs the main window. At load it builds one DeviceData for each configured address, starts that
 * device's TCP connect and history timer, and starts a 500 ms timer that carries all exchange
 * between devices and session tabs. On each tick, a device that has reported its MAC is added to
 * the list once. Each open session then pushes its collection rate, history switch and alarm state
 * to its device, and it takes the device's ring pointers when a new sample has been stored.
 * Opening a session shares the device's sample arrays with a new SessionControl tab. Closing one
 * closes the session before its tab is removed and disposed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace FlowmeterLogger
{
    /// <summary>
    /// The main window: the devices heard on the LAN, and a tab for each open session.
    /// </summary>
    public partial class LayoutFrm : Form
    {
        /// <summary>
        /// Holds every configured device in order. A device's unit_index is its position here, and
        /// tmrMain_Tick relies on that through devices[sc.devIdx].
        /// </summary>
        private List<DeviceData> devices = new List<DeviceData>();
        /// <summary>
        /// Holds the devices already put in lvDevices, so each one is added only once.
        /// </summary>
        private List<DeviceData> listedDevices = new List<DeviceData>();
        private AddItem2Listview deviceList;

        public LayoutFrm()
        {
            InitializeComponent();
            deviceList = new AddItem2Listview(this);
        }

        /// <summary>
        /// Connects to each device of the DeviceAddresses setting at DevicePort and starts its
        /// history.
        /// </summary>
        private void LayoutFrm_Load(object sender, EventArgs e)
        {
            string addresses = ConfigurationManager.AppSettings["DeviceAddresses"] ?? "127.0.0.1";
            // A DevicePort that is not a whole number makes int.Parse throw and stops the load.
            int port = int.Parse(ConfigurationManager.AppSettings["DevicePort"] ?? "5000");

            foreach (string address in addresses.Split(','))
            {
                DeviceData dev = new DeviceData();
                // Both values are taken from the count before Add, so the first device gets index
                // 0 and the name Flowmeter 1.
                dev.unit_index = devices.Count;
                dev.name = "Flowmeter " + (devices.Count + 1);
                dev.ip_addr = address.Trim();
                dev.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // The connect is asynchronous and the load does not wait for it. While a device's
                // mac_addr stays null, the tick does not list it.
                dev.socket.BeginConnect(IPAddress.Parse(dev.ip_addr), port, dev.OnConnect, dev.socket);
                dev.startHistoryTmr();
                devices.Add(dev);
            }
            tmrMain.Start();
        }

        private void tmrMain_Tick(object sender, EventArgs e)
        {
            // A device is listed once, when its first message has given its MAC.
            foreach (DeviceData dev in devices)
            {
                if ((dev.mac_addr != null) && !listedDevices.Contains(dev))
                {
                    listedDevices.Add(dev);
                    deviceList.AddItemToListView(dev.name, dev.ip_addr, dev.mac_addr);
                }
            }

            foreach (TabPage page in tabSessions.TabPages)
            {
                // Every tab comes from btnOpenSession_Click with the SessionControl as its only
                // control.
                SessionControl sc = (SessionControl)page.Controls[0];
                DeviceData dev = devices[sc.devIdx];

                dev.collection_freq = sc.collection_freq;
                dev.his_collecting = sc.his_start;
                if (dev.new_data)
                {
                    // The flag is cleared before the copy, so the next sample the device stores
                    // raises it again. The copied pointers tell the session where the ring starts
                    // and ends.
                    dev.new_data = false;
                    sc.datPtr = dev.datPtr;
                    sc.hisStartPtr = dev.hisStartPtr;
                    sc.hisEndStamp = dev.hisEndStamp;
                    sc.hisArrsFull = dev.hisArrsFull;
                    sc.ptsCollecedDurHisLog = dev.ptsCollecedDurHisLog;
                    sc.new_dataPoint = true;
                }
                // The state is compared with the last one sent, so the device gets one message per
                // change rather than one per tick.
                if (sc.any_alm_set != dev.last_alm_state)
                {
                    dev.alm_state = sc.any_alm_set;
                    dev.sendAlarmMsg(dev.alm_state);
                    dev.last_alm_state = dev.alm_state;
                }
            }
        }

        private void btnOpenSession_Click(object sender, EventArgs e)
        {
            if (lvDevices.SelectedItems.Count == 0)
            {
                MessageBox.Show("Select a device in the list first.", "Open Session");
                return;
            }

            // Names are unique (Flowmeter 1, 2, ...), so the list text finds exactly one device.
            DeviceData dev = devices.First(d => d.name == lvDevices.SelectedItems[0].Text);
            SessionControl sc = new SessionControl();
            TabPage page = new TabPage(dev.name);
            page.Controls.Add(sc);
            tabSessions.TabPages.Add(page);
            tabSessions.SelectedTab = page;

            sc.SessionInitialize("OPEN");
            sc.devIdx = dev.unit_index;
            sc.tabIdx = tabSessions.TabPages.IndexOf(page);
            sc.sessIdx = sc.tabIdx.ToString();
            sc.name = dev.name;
            sc.ip = dev.ip_addr;
            sc.mac = dev.mac_addr;

            // The session reads the device's own arrays, so it sees each new reading and sample.
            sc.Flow0 = dev.Flow0;
            sc.Flow1 = dev.Flow1;
            sc.Flow2 = dev.Flow2;
            sc.Flow3 = dev.Flow3;
            sc.Flow4 = dev.Flow4;
            sc.Flow5 = dev.Flow5;
            sc.Flow6 = dev.Flow6;
            sc.Flow7 = dev.Flow7;
            sc.Temp0 = dev.Temp0;
            sc.Temp1 = dev.Temp1;
            sc.Temp2 = dev.Temp2;
            sc.Temp3 = dev.Temp3;
            sc.Temp4 = dev.Temp4;
            sc.Temp5 = dev.Temp5;
            sc.Temp6 = dev.Temp6;
            sc.Temp7 = dev.Temp7;
            sc.Stamp = dev.Stamp;
            sc.Flow = dev.cur_flow;
            sc.Temp = dev.cur_temp;

            // With TEST_CODE set, populateFakeHistory fills the device's history before the
            // session names itself.
            if (sc.TEST_CODE)
                dev.populateFakeHistory();
            sc.initName();
        }

        private void btnCloseSession_Click(object sender, EventArgs e)
        {
            TabPage page = tabSessions.SelectedTab;

            if (page == null)
                return;
            SessionControl sc = (SessionControl)page.Controls[0];
            // The session is closed while still in its tab. Removing a tab from TabPages does not
            // dispose it, so both the session and the page are disposed here.
            sc.SessionInitialize("CLOSE");
            tabSessions.TabPages.Remove(page);
            sc.Dispose();
            page.Dispose();
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            // The version comes from the assembly. The using block disposes the dialog once
            // ShowDialog returns.
            using (About about = new About("Flowmeter Logger version " + GetType().Assembly.GetName().Version))
            {
                about.ShowDialog(this);
            }
        }
    }
}
