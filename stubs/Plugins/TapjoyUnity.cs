// Stands in for the Tapjoy SDK namespace: only named in usings, nothing used.
namespace TapjoyUnity {
}
