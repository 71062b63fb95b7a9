// Stand-in of the JSONObject library (Defective Studios): a parsed JSON value over System.Text.Json.Nodes, with its fields and list.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public class JSONObject
{
    private readonly JsonNode node;

    /// <summary>The items of an array (empty for other values).</summary>
    public List<JSONObject> list;

    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false) : this(JsonNode.Parse(str))
    {
    }

    private JSONObject(JsonNode node)
    {
        this.node = node;
        list = node is JsonArray array ? array.Select(item => new JSONObject(item)).ToList() : new List<JSONObject>();
    }

    /// <summary>The field of an object by name, or null.</summary>
    public JSONObject GetField(string name)
    {
        JsonNode field = node is JsonObject obj ? obj[name] : null;
        return field == null ? null : new JSONObject(field);
    }

    public override string ToString()
    {
        return node == null ? "null" : node.ToJsonString();
    }
}
