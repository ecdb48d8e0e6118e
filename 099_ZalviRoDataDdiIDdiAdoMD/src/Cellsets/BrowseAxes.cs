using System;
using System.Collections.Generic;
using Microsoft.AnalysisServices.AdomdClient;
using static ZalviRo.Data.Ddi.IDdi.AdoMD.Cellsets.BrowseAxes;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD.Cellsets
{
  /// <summary>
  /// Get flattened Axes
  /// </summary>
  class BrowseAxes
  {
    private CellSet cs;
    private Position[] tabPositions;
    private IList<Member> members;

    public BrowseAxes(CellSet cs)
    {
      this.cs = cs;

      var axisCount = cs.Axes.Count;
      tabPositions = new Position[axisCount];
    }

    private IEnumerable<Position> buildPositions(Axis axis)
    {

      foreach (Position pos in axis.Positions)
        yield return pos;

    }


    private IEnumerable<OneCell> buildPositions(int axesCount, int axisIndex)
    {
      // Below axis 0 every axis has a position chosen, so one combination is complete.
      if (axisIndex < 0)
      {
        // we are at the bottom level, so return this tuple
        yield return new OneCell(members, tabPositions);
        yield break;
      }

      // Axes are walked from the highest index down, so axis 0 (columns) varies fastest and each
      // row's cells come out in column order.
      foreach (Position yield in cs.Axes[axisIndex].Positions)
      {
        // save this tuple in case we hit the bottom
        tabPositions[axisIndex] = yield;

        // Headers are rebuilt once per row position, from every axis above 0, highest axis first,
        // so they match the leading schema columns.
        if (axisIndex == 1)
        {
          // on the second axis ([1] == row, etc) prepare the enumerable headers
          members.Clear();
          for (int i = axesCount - 1; i > 0; i--)
          {
            var ordinal = tabPositions[i].Ordinal;
            foreach (Member m in cs.Axes[i].Set.Tuples[ordinal].Members)
            {
              members.Add(m);
            }
          }
        }

        // and recurse to the upper level
        foreach (OneCell ret in buildPositions(axesCount, axisIndex - 1))
          yield return ret;
      }
    }


    /// <summary>
    /// Get Flattened Axes as Tuple IEnumerable (each combination of axes is output on a line)
    /// </summary>
    /// <returns>Enumerable</returns>
    public IEnumerable<OneCell> AsEnumerable()
    {
      var axisCount = cs.Axes.Count;
      tabPositions = new Position[axisCount];
      members = new List<Member>();

      // With no axes at all, axisCount - 1 is -1 and a single empty cell is produced.
      return buildPositions(axisCount, axisCount - 1);
    }


    /// <summary>
    /// Helper class for AsEnumerable()
    /// </summary>
    public class OneCell
    {
      public IList<Member> Members { get; protected set; }
      public Position[] TabPositions { get; protected set; }

      public OneCell()
      {
      }

      public OneCell(IList<Member> members, Position[] tabPositions)
      {
        // Copies are taken because members and tabPositions are reused and overwritten while
        // enumeration goes on.
        Members = new List<Member>(members);
        TabPositions = (Position[])tabPositions.Clone();
      }
    }

    /// <summary>
    /// Get flattened axes as Axes IEnumerable
    /// </summary>
    /// <returns>Enumerable</returns>
    public IEnumerable<OneRow> AsEnumerable2()
    {
      int[] ords;

      int axesCount = cs.Axes.Count;
      OneRow ci = null;
      int thisPos = 0;
      bool newOne = true;

      ords = new int[axesCount];
      using (IEnumerator<OneCell> flat = AsEnumerable().GetEnumerator())
      {
        while (flat.MoveNext())
        {
          var positions = flat.Current.TabPositions;
          for (int p = 0; p < positions.Length; p++)
          {
            ords[p] = positions[p].Ordinal;
          }
          // A new row starts whenever axis 0 wraps back to its first position; every later cell is
          // appended to the current row.
          if (thisPos == ords[0])
          {
            thisPos = ords[0];
            if (!newOne)
            {
              yield return ci;
            }
            newOne = false;
            ci = new OneRow(flat.Current.Members);
          }

          // Indexing the cell set with the full ordinal array gives the cell at this combination
          // of positions.
          Cell item = cs[ords];
          ci.Cells.Add(item);
        }
        // The last row is never yielded inside the loop, so it is emitted here; ci stays null when
        // there were no cells.
        if (ci != null)
          yield return ci;
      }
    }

    /// <summary>
    /// Helper class for AsEnumerable2()
    /// </summary>
    public class OneRow
    {
      public IList<Member> Members { get; protected set; }
      public IList<Cell> Cells { get; protected set; }
      public OneRow()
      {
      }

      public OneRow(IList<Member> members)
      {
        Members = new List<Member>(members);
        Cells = new List<Cell>();
      }
    }
  }
}
