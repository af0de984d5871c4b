// Stands in for ZallaDex's ads SDK: shows nothing, records the app key and each ad asked for.
using System.Collections.Generic;

namespace ZallaDexAds {
	public static class AdsController {
		public static string appKey;
		public static List<string> shown = new List<string>();

		public static void init(string appKey) {
			AdsController.appKey = appKey;
		}

		public static void showChartboost() {
			shown.Add("chartboost");
		}

		public static void showAdmob() {
			shown.Add("admob");
		}

		public static void showApplovin() {
			shown.Add("applovin");
		}
	}
}
