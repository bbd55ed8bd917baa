/*
 * Persists a NeuralNet as XML: SaveNet writes it with XmlSerializer to a .txt file under
 * Assets/Resources/ai, and LoadNet reads the same name back through Unity's Resources, which is
 * why the load path drops both the Assets/Resources prefix and the extension.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class SaveLoadNeuralNet {
    public static void SaveNet(NeuralNet neuralNet, string neuralNetName)
    {
        string path = "Assets/Resources/ai/" + neuralNetName + ".txt";

        XmlSerializer serializer = new XmlSerializer(typeof(NeuralNet));

        // FileMode.Create overwrites any earlier file of the same name.
        Stream stream = File.Open(path, FileMode.Create);
        
        serializer.Serialize(stream, neuralNet);

        stream.Close();

        Debug.Log("Saved net: " + neuralNetName);
    }

    public static NeuralNet LoadNet(string neuralNetName)
    {
        string path = "ai/" + neuralNetName;
        TextAsset xmlData = (TextAsset)Resources.Load(path, typeof(TextAsset));

        // Resources.Load gives null when no asset exists at ai/<name>, and callers then get null.
        if (xmlData == null)
        {
            Debug.LogError("Failed to load net: " + neuralNetName);

            return null;
        }

        StringReader stream = new StringReader(xmlData.text);

        XmlSerializer serializer = new XmlSerializer(typeof(NeuralNet));
        
        NeuralNet neuralNet = serializer.Deserialize(stream) as NeuralNet;

        Debug.Log("Loaded net: " + neuralNetName);

        return neuralNet;
    }
}
