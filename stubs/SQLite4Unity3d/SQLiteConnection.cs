// Stand-in for SQLite4Unity3d's SQLiteConnection (sqlite-net): sqlite-net-pcl's connection under SQLite4Unity3d's name,
// opened as SQLite4Unity3d opens it (read-write, created when missing; DateTime stored as text unless asked otherwise).
using System;
using System.Collections;
using System.Reflection;
using SQLite;

namespace SQLite4Unity3d
{
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath, bool storeDateTimeAsTicks = false) : base(databasePath, storeDateTimeAsTicks) { }

        public new CreateTableResult CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
        {
            MapKeys(typeof(T), createFlags);
            return base.CreateTable<T>(createFlags);
        }

        public new int Insert(object obj)
        {
            if (obj != null) MapKeys(obj.GetType());
            return base.Insert(obj);
        }

        public new int InsertAll(IEnumerable objects, bool runInTransaction = true)
        {
            foreach (var obj in objects) { MapKeys(obj.GetType()); break; }
            return base.InsertAll(objects, runInTransaction);
        }

        // sqlite-net-pcl takes a column for the primary key or auto-increment only by its own attribute types, not by types derived
        // from them as SQLite4Unity3d's are here: the table mapping gets the keys that SQLite4Unity3d's attributes mark.
        void MapKeys(Type type, CreateFlags createFlags = CreateFlags.None)
        {
            var map = GetMapping(type, createFlags);
            foreach (var col in map.Columns)
            {
                var prop = col.PropertyInfo;
                if (prop == null) continue;
                if (!col.IsPK && prop.IsDefined(typeof(PrimaryKeyAttribute), true))
                {
                    Set(col, "IsPK", true);
                    Set(col, "IsNullable", false);
                    Set(map, "PK", col);
                    Set(map, "GetByPrimaryKeySql", string.Format("select * from \"{0}\" where \"{1}\" = ?", map.TableName, col.Name));
                }
                if (!col.IsAutoInc && prop.IsDefined(typeof(AutoIncrementAttribute), true))
                {
                    Set(col, "IsAutoInc", true);
                    if (col.IsPK)
                    {
                        Set(map, "HasAutoIncPK", true);
                        typeof(TableMapping).GetField("_autoPk", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(map, col);
                    }
                    typeof(TableMapping).GetField("_insertColumns", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(map, Array.FindAll(map.Columns, c => !c.IsAutoInc));
                }
            }
        }

        static void Set(object target, string property, object value)
            => target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
