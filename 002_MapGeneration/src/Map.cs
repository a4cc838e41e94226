/*
 * A cell grid that adds nothing to the base width-and-height constructor.
 */
namespace MapGeneration
{
    public class Map : CellBlob
    {
        
        public Map(int width, int height) : base(width, height)
        {

        }

        
    }
}
