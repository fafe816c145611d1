/*
 * Holds the network list entries. SSIDItem groups the BSSIDItem access-point entries that share
 * one SSID and keeps a score and a representative APInfo for the group, while each BSSIDItem wraps
 * one APInfo and records whether it was refreshed. SSIDItem.Update sorts the children by
 * descending dscore and takes the current child, or else the top-scored one, as the
 * representative.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Zalrevia
{
	public class SSIDItem
	{
		public string SSID;
		public double score;
		public UIUtils.APInfo data;
		public bool isCollapsed;
		public bool groupCollapsed = true;
		public ObservableCollection<BSSIDItem> childList = new ObservableCollection<BSSIDItem>();

		public SSIDItem(UIUtils.APInfo info)
		{
			this.SSID = info.SSID;
			// An empty SSID always scores 0, here and in Update.
			if (this.SSID == "")
			{
				this.score = 0;
			}
			else
			{

				this.score = info.dscore;
			}
		}

		public void Update(UIUtils.APInfo info)
		{
			// With no children, score and data stay unchanged.
			if (this.childList.Count > 0)
			{
				BSSIDItem updated = this.childList.FirstOrDefault(x => x.data.isCurrent == true);
                if (updated != null)
                {
                    // A new collection replaces the old one, so code holding the previous
                    // reference does not see the new order.
                    this.childList = new ObservableCollection<BSSIDItem>(this.childList.OrderByDescending(x => x.data.dscore));
                    if (this.SSID == "")
                    {
                        this.score = 0;
                    }
                    else
                    {
                        this.score = updated.data.dscore;
                    }
                    this.data = updated.data;
                }
                else
                {
                    this.childList = new ObservableCollection<BSSIDItem>(this.childList.OrderByDescending(x => x.data.dscore));

                    if (this.SSID == "")
                    {
                        this.score = 0;
                    }
                    else
                    {                         
                        // After the sort, index 0 holds the highest dscore, e.g. children scored
                        // 0.4 and 0.9 give 0.9.
                        this.score = this.childList[0].data.dscore;
                    }
                    this.data = this.childList[0].data;
                }
                
			}
		}
	}

	public class BSSIDItem
	{
		public UIUtils.APInfo data;
		public bool isCollapsed;
		public bool updated;

		public BSSIDItem(UIUtils.APInfo info)
		{
			this.data = info;
		}

		public void Update(UIUtils.APInfo info)
		{
			this.data = info;
			// Nothing in this file clears this flag again.
			updated = true;
		}
	}
}
