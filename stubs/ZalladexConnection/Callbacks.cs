// stand-in for the maker's room server: the callback shapes of its client
namespace ZalladexConnection
{
	public delegate void NetworkJsonCallback(SimpleJSON.JSONClass json);
	public delegate void NetworkDisconnectCallback();
}
