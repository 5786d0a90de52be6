using UnityEngine;

public class SplineComposer : MonoBehaviour {

	public Spline[] splinePrefabs;

	public SplineMover mover;

	public Spline actSpline;
	
	public void SetStartSpline(Spline s)
	{
		s.TransformPoints();

		//the first Node is added automatically so the Mower has something to calculate
		//from the mover then jumps back to the second mode(if possible)
		int firstNode = 0;
		if(s.nodes.Count > 2)
			firstNode = 1;

		mover.SetStartPos(s, firstNode);
		actSpline = s;
	}
	
	/// <summary>
	/// With alreadyAligned set, the spline is neither moved nor has its points transformed.
	/// </summary>
	public void addSpline(Spline last, Spline s, bool alreadyAligned)
	{
		if(!alreadyAligned)
		{
			//continue directions for most of the Splines, exept the Spline coming from the cross
			if(last.SplineType != Spline.eType.crossEnter)
			{
				ContinueSpline(last, s);
			}
			s.TransformPoints();
		}
		
		s.prevSpline = last;
		//make sure we take the right connection of last in the nextSpline list.
		if(s.SplineType != Spline.eType.crossExitRight)
		{
			last.nextSpline1 = s;
		}
		else
		{
			last.nextSpline2 = s;
		}
		
		//if s is the entering Spline of the cross, we enter the two exit directions
		if(s.SplineType == Spline.eType.crossEnter)
		{
			// s itself is among these and is filtered out by its type. Each exit then picks its
			// slot by its own SplineType, not by the order found here.
			Spline[] childSplines = s.gameObject.GetComponentsInChildren<Spline>();
			Spline right = null;
			Spline left = null;
			for(int i = 0; i < childSplines.Length; i++)
			{
				if(childSplines[i].SplineType != Spline.eType.crossEnter)
				{
					if(right == null) right = childSplines[i];
					else left = childSplines[i];
				}
			}
			addSpline(s, right, false);
			addSpline(s, left, false);
		}
	}

	public void ContinueSpline(Spline last, Spline s)
	{
		SplineNode lastNode = null;
		SplineNode thisNode = null;
		
		//last node of the previous Spline
		lastNode = last.nodes[last.nodes.Count-1];
			
		//first node of our new Spline
		thisNode = s.nodes[0];
		
		//move and rotate to chain
		float angRot = lastNode.transform.rotation.eulerAngles.y - thisNode.transform.rotation.eulerAngles.y;
		// Only yaw is matched, and the rotation turns about the first node so that node stays put
		// for the move below. For example, a last yaw of 90 and a first yaw of 30 turn s by 60.
		s.transform.RotateAround(thisNode.transform.position, Vector3.up, angRot);
		
		Vector3 transD = lastNode.transform.position - thisNode.transform.position;
		s.transform.position += transD;
		s.OnContinueSpline(last);
	}
	
	/// <summary>
	/// At a cross, side in [0, 1] is split in half and rescaled onto the chosen branch: 0.3 becomes
	/// 0.6 on nextSpline1, and 0.7 becomes 0.4 on nextSpline2.
	/// </summary>
	public void MoverOnEnd2(Spline spline){
		//need to make a desision at a cross
		if(actSpline.SplineType == Spline.eType.crossEnter)
		{
			if(mover.side<0.5f)
			{
				actSpline = actSpline.nextSpline1;
				mover.side /= 0.5f;
				mover.centerSide /= 0.5f;
			}
			else
			{
				actSpline = actSpline.nextSpline2;
				mover.side = (mover.side-0.5f) / 0.5f;
				mover.centerSide = (mover.centerSide-0.5f) / 0.5f;
			}
		}
		else
		{
			actSpline = actSpline.nextSpline1;
		}
		
		mover.s  = actSpline;
		
		mover.Reset2();
		mover.Update();
	}
	
	/// <summary>
	/// Recursively destroys every successor of s. Each link is cut before recursing.
	/// </summary>
	public void removeSpline(Spline s){
		if(s.nextSpline1 != null)
		{
			s.nextSpline1.prevSpline = null;
			Spline next = s.nextSpline1;
			s.nextSpline1 = null;
			removeSpline(next);
		}
		if(s.nextSpline2 != null)
		{
			s.nextSpline2.prevSpline = null;
			Spline next = s.nextSpline2;
			s.nextSpline2 = null;
			removeSpline(next);
		}
		Destroy(s.gameObject);
	}
	
}
