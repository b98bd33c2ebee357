/*
 * Holds string keys naming an unknown error and an invalid project.
 */
namespace SourceModel
{
    public class ExceptionTypes
    {
        public const string ExUnknown = "Exception_Unknown";
        public const string ExInvalidProject = "Exception_InvalidProject";
    }
}
