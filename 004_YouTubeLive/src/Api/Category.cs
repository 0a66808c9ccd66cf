namespace Api
{
    /// <summary>A video category of the pre-stream dialog: its YouTube id and title.</summary>
    public class Category
    {
        public int id;
        public string title;
    }
}
