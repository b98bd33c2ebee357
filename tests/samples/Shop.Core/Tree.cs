/*
 * Sample classes: Tree holds a Node root, while Node and Clock are empty.
 */
namespace Shop.Util
{
    public class Tree
    {
        private Node _root;
    }

    public class Node
    {
    }

    public class Clock
    {
    }
}
