/*
 * Reads Managed/shapes.json into a map from keys to lists of shape type names and returns it at
 * once. A background task then resolves every listed name through ReflectionManager.GetType and
 * sets ShapeIsReady, which stays false until that task finishes.
 */
using System.Collections.Generic;
using System.IO;
using Vision.RRRP;
using Json = LitJson;
using System.Threading.Tasks;
using UnityEngine;

public class ShapeEnum
{
    static ShapeEnum() { }

    internal static bool ShapeIsReady = false;
    public static Dictionary<string, List<string>> GetShapes()
    {
        var str = File.ReadAllText("Managed/shapes.json");
        var dic = Json.JsonMapper.ToObject<Dictionary<string, List<string>>>(str);
        Task.Run(
            () =>
            {
                foreach (var item in dic)
                {
                    foreach (var shapeName in item.Value)
                    {
                        ReflectionManager.GetType(shapeName);
                    }
                }
                ShapeIsReady = true;
            }
        );
        return dic;
    }
    }
