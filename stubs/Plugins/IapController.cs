// Stands in for ZallaDex's in-app billing: records the sku asked for and never pays (no OnTransactionCompleted).
namespace ZalladexIAP {
	public class IapController {
		public static IapController instance = new IapController();

		public string lastSku;

		public void buy(string sku) {
			lastSku = sku;
		}
	}
}
