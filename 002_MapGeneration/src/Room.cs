/*
 * Builds grids of cells from text and prints them back. CellBlob owns a width-by-height array of
 * Cell values indexed [x, y]; Room fills one from template text, and Map is a blank grid of the
 * same kind. Cell is a struct, so lists from the neighbour and type queries hold copies, and
 * changes must be written back through Cells[x, y]. CellUtil turns each tile type into one display
 * character, which Print uses row by row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MapGeneration
{
    public struct Cell
    {
        public Point Position;
        public TileType CellType;
        public char CustomChar;
    }

    public class CellUtil
    {
        public static string GetChar(Cell cell)
        {
            switch(cell.CellType)
            {
                case TileType.Empty:
                    return " ";
                case TileType.Floor:
                    return ".";
                case TileType.JoinPoint:
                    return "+";
                case TileType.Wall:
                    return "W";
                case TileType.Door:
                    return "D";
                case TileType.Custom:
                    return cell.CustomChar.ToString();
            }

            // Reached only for a TileType value outside the six named ones, such as a cast
            // integer.
            return "?";
        }
    }

    public abstract class CellBlob
    {
        protected Cell[,] cells;
        protected int width, height;

        /// <summary>
        /// Returns the array itself, so callers can replace cells in place.
        /// </summary>
        public Cell[,] Cells { get => cells; }
        public int Width { get => width; }
        public int Height { get => height; }

        public CellBlob(int width, int height)
        {
            this.width = width;
            this.height = height;

            cells = new Cell[width, height];
            // Empty is the enum's zero value, so this loop sets what a new array already holds;
            // Position is left at (0,0) for every cell until something assigns it, and the
            // neighbour queries rely on Position.
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    cells[i, j].CellType = TileType.Empty;
                }
            }
        }

        /// <summary>
        /// Includes diagonals.
        /// </summary>
        public List<Cell> GetAllCellNeighbours(Cell cell)
        {
            List<Cell> neighbours = new List<Cell>();

            Point cp = cell.Position;

            // Walks the 3 by 3 block around Position, dropping the centre and off-grid cells: a
            // corner yields 3 cells, an edge 5, an interior cell 8.
            for(int xOff = -1; xOff <= 1; xOff++)
            {
                for (int yOff = -1; yOff <= 1; yOff++)
                {
                    int nx = cp.X + xOff;
                    int ny = cp.Y + yOff;

                    if(nx >= 0 && nx < width && ny >= 0 && ny < height)
                    {
                        if (xOff == 0 && yOff == 0)
                        {
                            // Skip this cell, we're the centre!
                        } else
                        {
                            neighbours.Add(cells[nx, ny]);
                        }
                    }
                }
            }

            return neighbours;
        }

        public List<Cell> GetTraversableCellNeighbours(Cell cell)
        {
            // Only the four orthogonal neighbours, in the order left, right, up, down; tile type
            // is not checked, so callers filter.
            List<Cell> neighbours = new List<Cell>();

            // Check in all 4 directions to see if we have a neighbour...
            if(cell.Position.X > 0)
            {
                neighbours.Add(cells[cell.Position.X - 1, cell.Position.Y]);

            }
            if(cell.Position.X < width-1)
            {
                neighbours.Add(cells[cell.Position.X + 1, cell.Position.Y]);
            }
            if (cell.Position.Y > 0)
            {
                neighbours.Add(cells[cell.Position.X, cell.Position.Y-1]);

            }
            if (cell.Position.Y < height - 1)
            {
                neighbours.Add(cells[cell.Position.X, cell.Position.Y + 1]);
            }

            return neighbours;
        }

        public List<Cell> GetCellsByType(TileType tileType)
        {
            List<Cell> cellsByType = new List<Cell>();

            // foreach over a 2D array runs the last index fastest, so cells come out column by
            // column: [0,0], [0,1], and so on.
            foreach(Cell c in cells)
            {
                if(c.CellType == tileType)
                {
                    cellsByType.Add(c);
                }
            }

            return cellsByType;
        }


        public string Print()
        {
            string outString = string.Empty;
            // The outer loop over y makes each text line one grid row, and every row, the last
            // included, ends with a newline.
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    outString += CellUtil.GetChar(cells[i, j]);
                }
                outString += "\n";
            }

            return outString;
        }
    }

    
    public class Room : CellBlob
    {   
        public Room(int width, int height) : base(width, height)
        {

        }

        /// <summary>
        /// Each character becomes one cell of the current row, and a newline starts the next row
        /// without adding a cell. The grid is as wide as the longest row; shorter rows keep Empty
        /// cells on the right.
        /// </summary>
        public static Room CreateFromString(string input)
        {
            List<List<Cell>> tempCells = new List<List<Cell>>();
            int rows = 0;
            int widthCount = 0;
            int width = 0;


            tempCells.Add(new List<Cell>());

            for (int i = 0; i < input.Length; i++)
            {
                switch (input[i])
                {
                    case 'W':
                        tempCells[rows].Add(new Cell()
                        {
                            CellType = TileType.Wall
                        });
                        break;
                    case '.':
                        tempCells[rows].Add(new Cell()
                        {
                            CellType = TileType.Floor
                        });
                        break;
                    case '+':
                        tempCells[rows].Add(new Cell()
                        {
                            CellType = TileType.JoinPoint
                        });
                        break;
                    case ' ':
                        tempCells[rows].Add(new Cell()
                        {
                            CellType = TileType.Empty
                        });
                        break;
                    case '\n':
                        tempCells.Add(new List<Cell>());
                        rows++;
                        width = Math.Max(width, widthCount);
                        widthCount = 0;
                        continue;
                    // Any other character, such as a digit or tab, becomes a Custom cell that
                    // prints as itself.
                    default:
                        tempCells[rows].Add(new Cell
                        {
                            CellType = TileType.Custom,
                            CustomChar = input[i]
                        });
                        break;
                }

                widthCount++;
            }

            // The last row is not followed by a '\n'
            width = Math.Max(width, widthCount);

            // Height is the newline count plus one: for "W+\nW.\n", rows is 2 and width 2, so the
            // room is 2 wide and 3 high with an Empty third row.
            Room r = new Room(width, rows+1);

            for(int j = 0; j < tempCells.Count; j++)
            {
                for(int i = 0; i < tempCells[j].Count; i++)
                {
                    // Positions are room-local here, so placing the room in a map must reassign
                    // them.
                    r.cells[i, j] = tempCells[j][i];

                    r.cells[i, j].Position = new Point(i, j);
                }
            }

            return r;
        }

       
    }
}
