namespace Shop.App
{
    public class Report
    {
        private string _title;
        private int _pages;

        public void SetTitle(string title)
        {
            _title = title;
        }

        public string GetTitle()
        {
            return _title;
        }

        public void AddPage()
        {
            _pages++;
        }

        public int GetPages()
        {
            return _pages;
        }
    }
}
