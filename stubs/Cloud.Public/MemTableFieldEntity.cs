// Stand-in for the maker's platform (Cloud.Public.Entity): the in-memory table's columns a result
// carries beside its data (CloudDataEntity.Fields), so a screen can build the grid's table.
namespace Cloud.Public.Entity
{
    /// <summary>
    /// The type of a column of a screen's in-memory table.
    /// </summary>
    public enum MemTableFieldType
    {
        MtString,
        MtInt32,
        MtDecimal
    }

    /// <summary>
    /// One column of a screen's in-memory table: name, type and width.
    /// </summary>
    public class MemTableFieldEntity
    {
        /// <summary>The column's name, as in the result's rows.</summary>
        public string FieldName { get; set; }

        /// <summary>The column's type.</summary>
        public MemTableFieldType FieldType { get; set; }

        /// <summary>The column's size (characters of a string column; 0 for numbers).</summary>
        public int FieldSize { get; set; }

        public MemTableFieldEntity(string fieldName, MemTableFieldType fieldType, int fieldSize)
        {
            FieldName = fieldName;
            FieldType = fieldType;
            FieldSize = fieldSize;
        }
    }
}
