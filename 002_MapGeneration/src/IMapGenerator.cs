/*
 * Declares template loading, seeded map generation with a text result, and room listing.
 */
namespace MapGeneration
{
    public interface IMapGenerator
    {
        void LoadTemplate(string filename);

        bool GenerateMap(int width, int height, int seed, out string mapString);

        string PrintRoomsList();
    }
}
