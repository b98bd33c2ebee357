namespace SourceModel
{
    /// <summary>
    /// What ResolveType found for a node: a primitive type name, or a model type, or neither.
    /// </summary>
    public class SM_ResolvedType
    {
        public bool IsPrimitive { get; set; }

        public string PrimitiveType { get; set; }

        public SM_Type Type { get; set; }
    }
}
