/*
 * Holds a weighted list of results and converts it to and from a two-cell CSV row. Cell 0 is
 * TableId. Cell 1 packs each node as weight;type;item, followed by a comma.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

[Serializable]
public class DropTable
{
    public class DropTableCSVs
    {
        public string[] dropTableValues;
    }

    public string TableId;
    public List<DropTableNode> Nodes = new List<DropTableNode>();

    public DropTable()
    {

    }

    public DropTable(DropTableCSVs _csv)
    {
        string[] vals = _csv.dropTableValues;
        TableId = vals[0];
        string[] nodes = vals[1].Split(',');

        for (int i = 0; i < nodes.Length; ++i)
        {
            // The trailing comma that ToCSV writes leaves an empty last entry, which is skipped
            // here. For example, "5;Item;a,2;Item;b," yields two nodes, with weights 5 and 2.
            if (string.IsNullOrEmpty(nodes[i]))
                continue;

            string[] nodeVals = nodes[i].Split(';');
            DropTableNode node = new DropTableNode();
            // uint.Parse throws on a malformed weight, and an entry with fewer than three fields
            // throws IndexOutOfRangeException.
            node.Weight = uint.Parse(nodeVals[0]);
            node.ResultItemType = nodeVals[1];
            node.ResultItem = nodeVals[2];
            Nodes.Add(node);
        }
    }

    public void ToCSV(ref DropTableCSVs _csvs)
    {
        _csvs.dropTableValues = new string[2];
        _csvs.dropTableValues[0] = TableId;

        for (int i = 0; i < Nodes.Count; ++i)
        {
            DropTableNode node = Nodes[i];
            // Cell 1 starts as null. String concatenation treats null as empty, so with no nodes
            // the cell stays null.
            _csvs.dropTableValues[1] += node.Weight + ";";
            _csvs.dropTableValues[1] += node.ResultItemType + ";";
            _csvs.dropTableValues[1] += node.ResultItem + ",";
        }
    }
}
