using UnityEngine;

/// <summary>
/// Small fully connected feed-forward net with tanh units. Public fields only, so that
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

	public float[] FeedForward(float[] inputs)
	{
		float[] values = inputs;
		int w = 0;
		for (int l = 1; l < layers.Length; l++)
		{
			float[] next = new float[layers[l]];
			for (int n = 0; n < next.Length; n++)
			{
				float sum = 0;
				for (int p = 0; p < values.Length; p++)
				{
					sum += values[p] * weights[w++];
				}
				sum += weights[w++];
				next[n] = (float)System.Math.Tanh(sum);
			}
			values = next;
		}
		return values;
	}
}
