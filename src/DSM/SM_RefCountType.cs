namespace SourceModel.DSM
{
    /// <summary>
    /// An associated type with the count of its uses by one type.
    /// </summary>
    public class SM_RefCountType
    {
        public SM_Type Type { get; set; }

        public int RefCount { get; set; }
    }
}
