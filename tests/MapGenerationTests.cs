/*
 * Tests BasicMapGenerator through IMapGenerator. Each test writes a template file next to the test
 * program and loads it by name. The tests check the text of the parsed room list, the size and
 * repeatability of generated maps, the marking of unreachable tiles, a large room checked on a
 * small thread stack, and the error raised with no templates. Every test writes its own file name,
 * so no test reads another's template.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MapGeneration;
using Xunit;

public class MapGenerationTests
{
    /// <summary>
    /// Two rooms, each between #room and #end, with '+' on their outer walls.
    /// </summary>
    const string Rooms =
        "#room\nWWW+WWW\nW.....W\n+.....+\nW.....W\nWWW+WWW\n#end\n\n" +
        "#room\nWW+WW\nW...W\nW...+\nWWWWW\n#end\n";

    // TitleContainer opens names below the program's folder.
    static IMapGenerator Load(string name, string text)
    {
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, name), text);
        IMapGenerator generator = new BasicMapGenerator();
        generator.LoadTemplate(name);
        return generator;
    }

    [Fact]
    public void LoadTemplateReadsEachRoomOnce()
    {
        string list = Load("rooms-once.txt", Rooms + "\n").PrintRoomsList();
        // The expected text has the header, then for each room a blank line, its rows, and a row
        // of spaces as wide as the room.
        Assert.Equal("Rooms: \n\nWWW+WWW\nW.....W\n+.....+\nW.....W\nWWW+WWW\n       \n\nWW+WW\nW...W\nW...+\nWWWWW\n     \n", list);

        // Rooms parted by blank lines only; the last needs no separator after it.
        string plain = Load("rooms-plain.txt", "WWW\nW.W\nWWW\n\n\nWWWW\nW..W\nWWWW").PrintRoomsList();
        Assert.Equal("Rooms: \n\nWWW\nW.W\nWWW\n   \n\nWWWW\nW..W\nWWWW\n    \n", plain);

        // The last row counts towards the width, also when no newline follows it.
        Assert.Equal("WW \nW.W\n", Room.CreateFromString("WW\nW.W").Print());
    }

    [Fact]
    public void GenerateMapPlacesRoomsJoinedByDoorsTheSameForTheSameSeed()
    {
        IMapGenerator generator = Load("rooms-map.txt", Rooms);
        // A 60 by 30 map from seed 2. The assertions below expect every row to be exactly 60
        // characters wide and no '+' to be left in the map.
        bool connected = generator.GenerateMap(60, 30, 2, out string map);
        string[] rows = map.TrimEnd('\n').Split('\n');

        Assert.Equal(30, rows.Length);
        Assert.All(rows, row => Assert.Equal(60, row.Length));
        Assert.Contains("W.....D", map);
        Assert.DoesNotContain("+", map);
        // The returned flag has to match the map text: connected exactly when no tile is marked X.
        Assert.Equal(!map.Contains('X'), connected);

        // The same seed must give the same map, while seed 3 must give a different one.
        generator.GenerateMap(60, 30, 2, out string again);
        Assert.Equal(map, again);
        generator.GenerateMap(60, 30, 3, out string other);
        Assert.NotEqual(map, other);
    }

    [Fact]
    public void UnreachableTilesAreMarked()
    {
        // Rooms without join points get no corridors, so only the first room's floor is reached.
        IMapGenerator generator = Load("rooms-closed.txt", "#room\nWWWW\nW..W\nWWWW\n#end\n");
        // The other copies of the room are expected to show their floor as X, leaving only the two
        // floor tiles of the first room as '.'.
        Assert.False(generator.GenerateMap(30, 12, 1, out string map));
        Assert.Equal(2, map.Count(c => c == '.'));
        Assert.Contains("WXXW", map);
    }

    [Fact]
    public void LargeRoomIsVerifiedOnASmallStack()
    {
        // A 60 by 60 room has 58 × 58 = 3,364 floor tiles, and the map is a few tiles larger than
        // the room on each side.
        const int size = 60;
        string wall = new string('W', size) + "\n";
        string floor = "W" + new string('.', size - 2) + "W\n";
        IMapGenerator generator = Load("rooms-large.txt", "#room\n" + wall + string.Concat(Enumerable.Repeat(floor, size - 2)) + wall + "#end\n");

        bool connected = false;
        // The thread has only 256 KB of stack, so the test passes only if checking all those tiles
        // fits within it.
        Thread thread = new Thread(() => connected = generator.GenerateMap(size + 3, size + 5, 1, out _), 256 * 1024);
        thread.Start();
        thread.Join();
        Assert.True(connected);
    }

    [Fact]
    public void GenerateMapWithoutTemplatesThrows()
    {
        // Assert.Throws matches the exact type, so a subclass of Exception would fail this test.
        var exception = Assert.Throws<Exception>(() => new BasicMapGenerator().GenerateMap(40, 20, 1, out _));
        Assert.Equal("No room templates loaded!", exception.Message);
    }
}
