/*
 * Holds keyframed positions, each carrying the duration of the segment that follows it, and
 * GetState linearly interpolates between neighbouring keyframes at time t.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tween
{
	public struct ObjectDef
	{
		public Vector3 position;
	}

	public struct TweenState
	{
		public ObjectDef def;
		public float duration;
	}

	public List<TweenState> states = new List<TweenState>();

	public ObjectDef GetState(float t)
	{
		ObjectDef returnDef;

		float time = 0;
		int index = -1;
		
		// Walks the segments, adding up start times until t falls inside one; index then names the
		// keyframe it heads toward. With durations 1 and 2 and t = 1.5, the loop stops at i = 1
		// with time 1, giving a point 0.25 of the way from state 1 to state 2.
		for(int i = 0; i < states.Count - 1; i++)
		{
			if(t >= time) {
				if(t < time + states[i].duration) {
					//between states[index-1] and states[index]
					index = i+1;
					break;
				}
			}
			
			time += states[i].duration;
		}
		
		// Negative t yields the first keyframe, and t at or past the sum of all but the last
		// duration yields the last.
		if(t < 0) {
			returnDef = states[0].def;
		}
		else if(index >= 0) {
			returnDef.position = states[index-1].def.position + (states[index].def.position-states[index-1].def.position)*(t-time)/states[index-1].duration;
		}
		else
		{
			//past the last state
			TweenState state = states[states.Count-1];
			returnDef.position = state.def.position;
		}
		
		return returnDef;
	}
	
	/// <summary>
	/// Sums every duration, including the last state's, which GetState never spans.
	/// </summary>
	public float Length()
	{
		float l = 0;
		
		for(int i = 0; i < states.Count; i++)
		{
			l += states[i].duration;
		}
		
		return l;
	}
}
