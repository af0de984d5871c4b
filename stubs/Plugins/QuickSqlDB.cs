// Stands in for CatLabs' QuickSqlDB namespace: only named in a using, nothing used.
namespace CatLabs.QuickSqlDB {
}
