namespace SourceModel.DSM
{
    /// <summary>
    /// One cell of a project's row in the dependency structure matrix.
    /// </summary>
    public class SM_RefCountPrj
    {
        public SM_Project RefferedPrj { get; set; }

        public int RefCount { get; set; }

        public int RefIndex { get; set; }
    }
}
