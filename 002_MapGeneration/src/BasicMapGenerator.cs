using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using Microsoft.Xna.Framework;

namespace MapGeneration
{
    /// <summary>
    /// Builds a map by stacking rows of template rooms top to bottom, carving corridors between
    /// their join points, walling the corridors and then checking that every floor and door tile is
    /// reachable.
    /// </summary>
    public class BasicMapGenerator : IMapGenerator
    {
        /// <summary>
        /// Extra rows added to each room's height so a room can sit at a random vertical offset
        /// inside its row.
        /// </summary>
        public static readonly int VERTICAL_WIGGLE_ROOM = 2;

        /// <summary>
        /// The map we generate
        /// </summary>
        protected Map map;
        /// <summary>
        /// All the valid rooms we've got
        /// </summary>
        protected List<Room> rooms;

        protected Random rand;

        public BasicMapGenerator()
        {
            rooms = new List<Room>();
        }

        /// <summary>
        /// Template rooms are separated by "#room", "#end" or a blank line; each separator adds the
        /// text collected so far as a room.
        /// </summary>
        public void LoadTemplate(string filename)
        {
            using (Stream titleStream = TitleContainer.OpenStream(filename))
            {
                TextReader reader = new StreamReader(titleStream);

                string line;
                string building = string.Empty;

                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Equals("#room"))
                    {
                        building = string.Empty;
                    }
                    else if (line?.Trim().Equals(string.Empty) == true ||
                        line?.Equals("#end") == true)
                    {
                        // A separator that follows another collected nothing and adds no room.
                        if (building.Trim().Equals(string.Empty) == false)
                        {
                            rooms.Add(Room.CreateFromString(building));
                        }
                        building = string.Empty;
                    }
                    else
                    {
                        building += line + "\n";
                    }
                }

                // Text after the last separator is the last room.
                if (building?.Trim().Equals(string.Empty) == false)
                {
                    rooms.Add(Room.CreateFromString(building));
                }
            }
        }

        /// <summary>
        /// Returns false when some walkable tile cannot be reached; those tiles are marked 'X' in
        /// the returned text. Throws when no templates are loaded.
        /// </summary>
        public bool GenerateMap(int width, int height, int seed, out string mapString)
        {
            if (rooms.Count == 0)
            {
                throw new Exception("No room templates loaded!");
            }

            // First generate our map
            rand = new Random(seed);
            map = new Map(width, height);
            
            // Rows begin two tiles down, and each later row begins three tiles below the previous
            // row's lowest room, leaving space for corridors.
            int currentHeight = 2;
            List<Room> possibleRooms = GetRoomsWithRestrictions(map.Width, map.Height - currentHeight);
            
            // As long as we're not too big, do a whole row worth of rooms
            while (possibleRooms.Count > 0)
            {
                // Stops once no template fits in the height that is left, so every placed room
                // fits vertically.
                currentHeight = PlaceRoomRow(currentHeight) + 3;
                
                possibleRooms = GetRoomsWithRestrictions(map.Width, map.Height - currentHeight);
            }

            // Now we need to join rooms together
            // First remove useless join points
            RemoveDeadJoinPoints(TileType.Wall);

            // Next hook up the joins with corridors
            PlaceCorridors();

            // Update our positions before we continue!
            UpdateCellPositions();

            // Next create walls for our cooridors 
            SurroundCorridors();

            // Verify our connectivity
            bool result = VerifyMapConnectivity();

            mapString = map.Print();

            return result;
        }

        /// <summary>
        /// Update all the cell positions 
        /// </summary>
        private void UpdateCellPositions()
        {
            for (int i = 0; i < map.Width; i++)
            {
                for (int j = 0; j < map.Height; j++)
                {
                    map.Cells[i, j].Position = new Point(i, j);
                }
            }
        }

        /// <summary>
        /// Look for tiles labelled floor, and mark all available neighbours as walls.
        /// </summary>
        private void SurroundCorridors()
        {
            for (int i = 0; i < map.Width; i++)
            {
                for (int j = 0; j < map.Height; j++)
                {
                    if (map.Cells[i, j].CellType == TileType.Floor)
                    {
                        List<Cell> neighbours = map.GetAllCellNeighbours(map.Cells[i, j]);

                        for(int n = 0; n < neighbours.Count; n++)
                        {
                            if(neighbours[n].CellType == TileType.Empty)
                            {
                                map.Cells[neighbours[n].Position.X, neighbours[n].Position.Y].CellType = TileType.Wall;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps linking join points until none remain; a point that cannot be linked becomes a
        /// wall, so every pass removes at least the chosen point and the loop ends.
        /// </summary>
        protected void PlaceCorridors()
        {
            List<JoinPoint> joinPoints = GetJoinPoints();

            while (joinPoints.Count > 0)
            {
                // The upper bound is exclusive, so the last join point in the list is never the
                // first pick; with a single point this still returns index 0.
                JoinPoint pickedPoint = joinPoints[rand.Next(0, joinPoints.Count-1)];

                // For checking, we need a list that DOESN'T include us!
                List<JoinPoint> potentialLinks = GetJoinPoints();
                potentialLinks.Remove(pickedPoint);

                bool linkMade = false;

                // Check the links to see if a straight line is possible
                while (potentialLinks.Count > 0 && !linkMade)
                {
                    JoinPoint randomLink = potentialLinks[rand.Next(0, potentialLinks.Count)];

                    linkMade = TryMakeLink(pickedPoint, randomLink);

                    if(!linkMade)
                        potentialLinks.Remove(randomLink);
                }

                // A point linked earlier in this pass is already a Door, so only the picked point
                // needs handling here.
                if (!linkMade) // We didn't find a valid point, so let's make the join point a wall
                {
                    map.Cells[pickedPoint.Origin.X, pickedPoint.Origin.Y].CellType = TileType.Wall;
                }

                // Linking can fill the empty connector tiles of other join points; those points
                // are turned into doors so that GetJoinPoints does not throw on them.
                RemoveDeadJoinPoints(TileType.Door);
                joinPoints = GetJoinPoints();
            }
        }

        /// <summary>
        /// A link is made only when the whole bounding rectangle between the two connectors holds
        /// nothing but Floor or Empty, which ensures the random corridor cannot cut through a room.
        /// </summary>
        private bool TryMakeLink(JoinPoint jp, JoinPoint potentialLink)
        {
            int minX = Math.Min(jp.Connector.X, potentialLink.Connector.X);
            int minY = Math.Min(jp.Connector.Y, potentialLink.Connector.Y);
            
            int distX = Math.Abs(jp.Connector.X - potentialLink.Connector.X);
            int distY = Math.Abs(jp.Connector.Y - potentialLink.Connector.Y);

            bool linkPossible = true; // We assume it's possible UNLESS there's a block somewhere in the way

            // Check the whole rectangle between jp and potentialLink to see if any of the overlap is a block
            for (int i = minX; i <= minX + distX; i++)
            {
                for (int j = minY; j <= minY + distY; j++)
                {
                    if(map.Cells[i, j].CellType != TileType.Floor && map.Cells[i, j].CellType != TileType.Empty)
                    {
                        linkPossible = false;

                        // Break our inner loop
                        break;
                    }
                }
            }

            if (linkPossible)
            {
                CreateCorridor(jp.Connector, potentialLink.Connector);

                // Mark both join cells as doors
                map.Cells[jp.Origin.X, jp.Origin.Y].CellType = TileType.Door;
                map.Cells[potentialLink.Origin.X, potentialLink.Origin.Y].CellType = TileType.Door;
            }

            return linkPossible;
        }

        /// <summary>
        /// Random Manhattan walk: each step reduces the X or Y distance by one, so the corridor is
        /// always exactly distX + distY steps long and stays inside the rectangle checked by
        /// TryMakeLink.
        /// </summary>
        private void CreateCorridor(Point pointA, Point pointB)
        {
            int distX = Math.Abs(pointA.X - pointB.X);
            int distY = Math.Abs(pointA.Y - pointB.Y);

            int stepX = pointA.X > pointB.X ? -1 : pointA.X < pointB.X ? 1 : 0;
            int stepY = pointA.Y > pointB.Y ? -1 : pointA.Y < pointB.Y ? 1 : 0;

            Point carveCell = pointA;
            map.Cells[carveCell.X, carveCell.Y].CellType = TileType.Floor;

            while (distX + distY > 0)
            {
                // Take a random step
                bool stepOnXAxis = rand.NextDouble() > 0.5;
                // Once one axis reaches its target, every step is forced onto the other, so the
                // walk never overshoots.
                if (distX == 0)
                {
                    stepOnXAxis = false;
                }
                else if (distY == 0)
                {
                    stepOnXAxis = true;
                }

                if (stepOnXAxis)
                {
                    carveCell.X = carveCell.X + stepX;
                    distX--;
                }
                else
                {
                    carveCell.Y = carveCell.Y + stepY;
                    distY--;
                }

                map.Cells[carveCell.X, carveCell.Y].CellType = TileType.Floor;
            }
        }

        /// <summary>
        /// Search the map for all unjoined join points and convert them to the supplied type
        /// </summary>
        /// <param name="replacementType"></param>
        protected void RemoveDeadJoinPoints(TileType replacementType)
        {
            for (int i = 0; i < map.Width; i++)
            {
                for (int j = 0; j < map.Height; j++)
                {
                    if (map.Cells[i, j].CellType == TileType.JoinPoint)
                    {
                        if (FindConnectorFromPoint(map.Cells[i, j].Position) == null)
                        {
                            map.Cells[i, j].CellType = replacementType;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Iterates the map and collects a list of all join points
        /// </summary>
        protected List<JoinPoint> GetJoinPoints()
        {
            List<JoinPoint> joins = new List<JoinPoint>();

            foreach (Cell cell in map.Cells)
            {
                if (cell.CellType == TileType.JoinPoint)
                {
                    // For every cell, we "should" find a cell adjacent that is free to connect
                    Point? connectorPoint = FindConnectorFromPoint(cell.Position);
                    if (connectorPoint == null)
                    {
                        // Callers must clear dead join points first, because any join point
                        // without an empty neighbour causes this throw.
                        throw new Exception("Join point does not have free neighbour cell!");
                    }

                    joins.Add(new JoinPoint()
                    {
                        Origin = cell.Position,
                        Connector = connectorPoint.Value
                    });
                }
            }

            return joins;
        }

        /// <summary>
        /// Find a neighbour of this point that is empty and return it
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private Point? FindConnectorFromPoint(Point point)
        {
            if (point.X > 0)
            {
                if (map.Cells[point.X - 1, point.Y].CellType == TileType.Empty)
                {
                    return new Point(point.X - 1, point.Y);
                }
            }
            if (point.X < map.Width - 1)
            {
                if (map.Cells[point.X + 1, point.Y].CellType == TileType.Empty)
                {
                    return new Point(point.X + 1, point.Y);
                }
            }
            if (point.Y > 0)
            {

                if (map.Cells[point.X, point.Y - 1].CellType == TileType.Empty)
                {
                    return new Point(point.X, point.Y - 1);
                }
            }
            if (point.Y < map.Height - 1)
            {
                if (map.Cells[point.X, point.Y + 1].CellType == TileType.Empty)
                {
                    return new Point(point.X, point.Y + 1);
                }
            }

            return null;
        }

        /// <summary>
        /// Picks rooms until the row width runs out, then places them left to right with random
        /// gaps. Returns the bottom edge of the row's rooms, measured from startingY and not from
        /// each room's random offset.
        /// </summary>
        protected int PlaceRoomRow(int startingY)
        {
            List<Room> usedRooms = new List<Room>();
            int freeRowWidth = map.Width;
            
            int maxHeight = 0; // Find out what the max height of all the rooms we used are

            // Pad height just a little
            List<Room> possibleRooms = GetRoomsWithRestrictions(freeRowWidth - 3, map.Height - startingY - VERTICAL_WIGGLE_ROOM);

            int indexPicked;
            Room pickedRoom;

            // As long as there's enough space to fit another room, add a room
            while (freeRowWidth > 0 && possibleRooms.Count > 0)
            {
                // Pick a random room
                indexPicked = rand.Next(0, possibleRooms.Count);
                pickedRoom = possibleRooms[indexPicked];

                usedRooms.Add(pickedRoom);

                // Remove the width of the room from our free space
                freeRowWidth = freeRowWidth - pickedRoom.Width - 3;
                // A room's height plus the wiggle is the vertical space its row needs.
                maxHeight = Math.Max(maxHeight, pickedRoom.Height + VERTICAL_WIGGLE_ROOM);
                // Find out which rooms now fit in the remaining space
                possibleRooms = GetRoomsWithRestrictions(freeRowWidth - 3, map.Height - startingY - VERTICAL_WIGGLE_ROOM);
            }

            // Spare space for corridors!
            int currentX = 0;
            int rowBottom = startingY;

            // Place all the rooms!
            foreach (Room r in usedRooms)
            {
                // Work out a random height that it will sit at
                int roomY = startingY + rand.Next(0, maxHeight - r.Height - 1);
                // Pick a point to place it at
                Point roomPoint = new Point(currentX, roomY);

                PlaceRoomAtPoint(r, roomPoint);

                // Select a random space between rooms
                int randomSpace = rand.Next(0, freeRowWidth);

                // Remove this space from the free space allocated to the row
                freeRowWidth -= randomSpace;
                // Move across the map
                currentX += r.Width + 3 + randomSpace;

                // This ignores roomY, so the returned height can be less than the true bottom of a
                // room that was offset downward.
                rowBottom = Math.Max(rowBottom, startingY + r.Height);
            }

            return rowBottom;
        }

        protected void PlaceRoomAtPoint(Room room, Point point)
        {
            // Populate the map with all the room cells
            for (int rx = 0; rx < room.Width; rx++)
            {
                for (int ry = 0; ry < room.Height; ry++)
                {
                    // Cell is a struct, so this copies the template cell and leaves the template
                    // unchanged when the same room is placed more than once.
                    map.Cells[point.X + rx, point.Y + ry] = room.Cells[rx, ry];
                    map.Cells[point.X + rx, point.Y + ry].Position = new Point(point.X + rx, point.Y + ry);
                }
            }
        }

        public string PrintRoomsList()
        {
            string outString = "Rooms: \n";
            foreach(Room r in rooms)
            {
                outString += "\n" + r.Print();
            }

            return outString;
        }

        protected List<Room> GetRoomsWithRestrictions(int maxWidth, int maxHeight)
        {
            List<Room> validRooms = new List<Room>();

            foreach(Room r in rooms)
            {
                if(r.Width <= maxWidth && r.Height <= maxHeight)
                {
                    validRooms.Add(r);
                }
            }

            return validRooms;
        }

        

        /// <summary>
        /// Check that the whole map is connected by checking alL cells are accessible!
        /// </summary>
        protected bool VerifyMapConnectivity()
        {
            bool valid = false;

            List<Cell> traversableCells = map.GetCellsByType(TileType.Floor);

            List<Cell> doorCells = map.GetCellsByType(TileType.Door);

            traversableCells.AddRange(doorCells);

            Console.Out.WriteLine("There are {0} traversable tiles", traversableCells.Count);
            List<Cell> visitedCells = new List<Cell>();

            // With no rooms placed there is nothing to reach.
            if (traversableCells.Count > 0)
            {
                Cell startPoint = traversableCells[0];
                VisitCell(startPoint, visitedCells);
            }

            Console.Out.WriteLine("Able to visit {0} tiles", visitedCells.Count);

            foreach(Cell c in visitedCells)
            {
                // Cells are compared as struct values (position and type), so each visited cell
                // matches exactly one grid tile.
                if(!traversableCells.Contains(c))
                {
                    throw new Exception("Error: visited cell we shouldn't have");
                }
                traversableCells.Remove(c);
            }

            if(traversableCells.Count == 0)
            {
                valid = true;
            } else
            {
                // What didn't we visit?!
                for(int i = 0; i < traversableCells.Count; i++)
                {
                    map.Cells[traversableCells[i].Position.X, traversableCells[i].Position.Y] = new Cell()
                    {
                        CellType = TileType.Custom,
                        CustomChar = 'X',
                        Position = traversableCells[i].Position
                    };
                }
            }

            return valid;
        }

        /// <summary>
        /// Depth-first search on a stack of its own, so a large map cannot overflow the call stack.
        /// Contains on a List makes the search quadratic in the number of tiles.
        /// </summary>
        protected void VisitCell(Cell currentCell, List<Cell> visitedCells)
        {
            Stack<Cell> toVisit = new Stack<Cell>();
            toVisit.Push(currentCell);
            visitedCells.Add(currentCell);

            while (toVisit.Count > 0)
            {
                List<Cell> neighbours = map.GetTraversableCellNeighbours(toVisit.Pop());

                foreach (Cell neighbour in neighbours)
                {
                    if (neighbour.CellType == TileType.Floor ||
                        neighbour.CellType == TileType.Door)
                    {
                        if (!visitedCells.Contains(neighbour))
                        {
                            visitedCells.Add(neighbour);
                            toVisit.Push(neighbour);
                        }
                    }
                }
            }
        }       
    }
}
