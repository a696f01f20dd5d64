/*
 * Appends a three-column row to the main form's device list view. It then redraws the list and
 * scrolls so that the new row is visible.
 */
using System.Windows.Forms;



namespace FlowmeterLogger
{
    public class AddItem2Listview
    {
        private LayoutFrm mainForm;

        public AddItem2Listview(LayoutFrm mMainForm)
        {
            mainForm = mMainForm;

        }

        public void AddItemToListView(string item, string sub1, string sub2)
        {
            ListViewItem NewItem = new ListViewItem(item);
            NewItem.SubItems.Add(sub1);
            NewItem.SubItems.Add(sub2);
            mainForm.lvDevices.Items.Add(NewItem);
            mainForm.lvDevices.Refresh();
            // The row just added is the last one, so Count - 1 indexes it.
            mainForm.lvDevices.Items[mainForm.lvDevices.Items.Count - 1].EnsureVisible();
        }
    }
}
