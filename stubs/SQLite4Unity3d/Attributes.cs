// Stand-in for SQLite4Unity3d's mapping attributes: sqlite-net-pcl's own, under SQLite4Unity3d's namespace,
// so that sqlite-net-pcl's ORM honours them.
namespace SQLite4Unity3d
{
    public class IgnoreAttribute : SQLite.IgnoreAttribute { }
    public class PrimaryKeyAttribute : SQLite.PrimaryKeyAttribute { }
    public class AutoIncrementAttribute : SQLite.AutoIncrementAttribute { }
    public class UniqueAttribute : SQLite.UniqueAttribute { }
}
