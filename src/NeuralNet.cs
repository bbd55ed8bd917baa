using UnityEngine;

/// <summary>
/// Small fully connected feed-forward net: its layer sizes and weights. Public fields only, so that
/// SaveLoadNeuralNet can write and read it as XML.
/// </summary>
public class NeuralNet
{
	public int[] layers;
	// Per layer after the input: for each neuron its incoming weights then its bias.
	public float[] weights;

	public NeuralNet()
	{
	}

	public NeuralNet(params int[] layers)
	{
		this.layers = layers;
		int count = 0;
		for (int i = 1; i < layers.Length; i++)
		{
			count += layers[i] * (layers[i - 1] + 1);
		}
		weights = new float[count];
		for (int i = 0; i < count; i++)
		{
			weights[i] = Random.Range(-1.0f, 1.0f);
		}
	}
}
