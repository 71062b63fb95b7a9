using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRMeeting.NORVATEC.UI.Panel;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>The stacks of the UI: the windows each panel opened (or each one opened on its own), and finding them.</summary>
    public class StackUiHandler
    {
        private readonly List<NORVATECUiObjStackData> stacks = new List<NORVATECUiObjStackData>();

        public IEnumerable<NORVATECUiStackObj> AllUis
        {
            get
            {
                return stacks.SelectMany(s => s.uiObjs).ToArray();
            }
        }

        /// <summary>The stack of the panel (a new one when it has none; a window opened on its own gets a new one).</summary>
        public NORVATECUiObjStackData GetStackOfPanel(GameObject inRootPanel)
        {
            stacks.RemoveAll(s => 0 == s.uiObjs.Count);
            NORVATECUiObjStackData tempStack = null == inRootPanel ? null : stacks.Find(s => s.rootPanel == inRootPanel);
            if (null == tempStack)
            {
                tempStack = new NORVATECUiObjStackData();
                tempStack.rootPanel = inRootPanel;
                stacks.Add(tempStack);
            }
            return tempStack;
        }

        public NORVATECUiObjStackData SearchUiInWhichStack(NORVATECUiStackObj inUi)
        {
            return stacks.Find(s => s.uiObjs.Contains(inUi));
        }

        /// <summary>The published window of that guid.</summary>
        public NORVATECUiStackObj FindUiByGuid(string inGuid)
        {
            return AllUis.FirstOrDefault(u => null != u && null != u.MyPublishedContentWindowData && u.MyPublishedContentWindowData.guid == inGuid);
        }
    }
}
