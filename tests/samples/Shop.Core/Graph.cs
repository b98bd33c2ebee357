/*
 * Sample graph classes: three are empty, Route inherits Edge and holds a Weight, and Label holds a
 * Vertex and a Weight.
 */
namespace Shop.Graph
{
    public class Edge
    {
    }

    public class Vertex
    {
    }

    public class Weight
    {
    }

    public class Route : Edge
    {
        private Weight _weight;
    }

    public class Label
    {
        private Vertex _vertex;
        private Weight _weight;
    }
}
