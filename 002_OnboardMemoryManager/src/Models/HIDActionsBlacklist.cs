/*
 * Pairs a HIDAction with a Visible flag, false by default, and an Exemptions list that stays null
 * unless one is given. The static Items property builds a new list with no entries on each read,
 * so changes callers make to it are not kept.
 */
using System.Collections.Generic;

namespace OnboardMemoryManager.Models {
    public class HIDActionBlacklistItem
    {
        public HIDAction Action;
        public List<int> Exemptions;
        public bool Visible;
        
        public HIDActionBlacklistItem(HIDAction action, bool visible = false, List<int> exempted_device_equads = null)
        {
            Action = action;
            Visible = visible;
            Exemptions = exempted_device_equads;
        }
    }
    public class HIDActionsBlacklist
    {
        public static List<HIDActionBlacklistItem> Items {
            get
            {
                return new List<HIDActionBlacklistItem>()
                {
                    
                };
            }
        }
    }
}
