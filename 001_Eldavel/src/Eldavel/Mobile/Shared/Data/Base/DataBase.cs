// The names the files take from this namespace (SQLiteConnection, SQLiteCommand, Table, PrimaryKey,
// AutoIncrement, Ignore, Column) are sqlite-net's (namespace SQLite), made visible to every file by
// LIMS.csproj.
namespace Eldavel.Mobile.Shared.Data.Base
{
}
