namespace DataLinkMesWork
{
    /// <summary>
    /// One named value. In SQL text it travels as the parameter @name; for a stored procedure it
    /// fills the procedure parameter of that name; for Insert, UpData and Delete name is the column.
    /// </summary>
    public struct ParamData
    {
        public string name;
        public object value;
    }
}
