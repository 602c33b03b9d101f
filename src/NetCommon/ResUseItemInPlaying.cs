/*
 * Reads an item ID from a reply after the base ReadData, only when the key is present.
 */
using System.Collections.Generic;

namespace NetCommon {
	public class ResUseItemInPlaying: ResBase {
		
		public int ItemID;
		
		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("ItemID") == true) {
				ItemID = (int)_dic["ItemID"];
			}
		}
	}
}
