namespace SourceModel.DSM
{
    /// <summary>
    /// One cell of a namespace's row in the dependency structure matrix.
    /// </summary>
    public class SM_RefCountNs
    {
        public SM_Namespace RefferedNs { get; set; }

        public int RefCount { get; set; }

        public int RefIndex { get; set; }
    }
}
