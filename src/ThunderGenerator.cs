using UnityEngine;
using System;
using Object = UnityEngine.Object;
using Array = System.Array;
using Random = UnityEngine.Random;
[Serializable()]
public class ThunderGenerator : MonoBehaviour{
	private Vector3 startPoint;
	private Vector3 stopPoint;
	public Transform target;
	//the resolution of the thunder, or density of segments the line is comprised of in 1 unit space
	public float segmentDensity=10;
	//the amount of segments that the thunder is comprised of
	private float nrOfSegments=20;
	private LineRenderer lineRenderer1;
	private LineRenderer lineRenderer2;
	public float x=1,y=1;
	private float amplitudex=4;
	private float amplitudey=20;
	public float sinAmplitude=0.2f;
	public float smooth=0.8f;
	//0 is chaotic, 1 is stable
	public float internalSmooth=0.5f;
	//use to modify phase
	private float phaseMod=2;
	private Vector3[] lastPosition;
	public Texture texture;
	//the texture used for glow
	public Texture glowTexture;
	private GameObject glow;

	public float sinFreq=0.02f;
	private float freq;

	//a 10*20 matrix of position vectors for both thunderbolts
	private Vector3[,] pos1 = MultiDim.Vector3Array(20,10);
	private Vector3[,] pos2 = MultiDim.Vector3Array(20,10);

	//previously genereated randoms for sinusoid curve
	private float lastRand;

	private Vector3 positionOfTheLastSegment=Vector3.zero;

	private float[] gauss_a;

	private bool amivisible=true;

	public virtual void MyStart() 
	{
		//if target isn't set, quit
		if(!target) return;

		//get start and stop point for the lineRenderer
		startPoint=transform.position;
		stopPoint=target.position;

		// One vertex per 1/segmentDensity units: a 2.05 unit gap at density 10 gives Ceil(20.5)=21
		// segments and 22 vertices. Gaps between start and target are fixed here; later Lerp calls
		// keep this count.
		nrOfSegments=Mathf.Ceil(segmentDensity*(startPoint-stopPoint).magnitude);
		
		amplitudex=segmentDensity*x;
		amplitudey=segmentDensity*y;
		
		freq = segmentDensity*sinFreq;
		
		//make and set a materials & textures
		lineRenderer1=(LineRenderer)this.gameObject.AddComponent(typeof(LineRenderer));
		lineRenderer1.material=new Material(Shader.Find("Particles/Additive"));
		lineRenderer1.material.mainTexture=texture;
		lineRenderer1.SetWidth(0.1f,0.1f);
		//set segments
		lineRenderer1.SetVertexCount(Mathf.RoundToInt(nrOfSegments)+1);
		
		glow=new GameObject();
		glow.name="glow";
		glow.transform.parent=this.gameObject.transform;
		
		lineRenderer2=(LineRenderer)glow.AddComponent(typeof(LineRenderer));
		lineRenderer2.material=new Material(Shader.Find("Particles/Additive"));
		lineRenderer2.material.mainTexture=glowTexture;
		//set width and segments
		lineRenderer2.SetWidth(2,2);
		lineRenderer2.SetVertexCount(Mathf.RoundToInt(nrOfSegments)+1);
		
		//initial setup of the points
		lastPosition=new Vector3[Mathf.RoundToInt(nrOfSegments)+1];
		gauss_a=new float[Mathf.RoundToInt(nrOfSegments)+1];
		// Runs while a <= nrOfSegments, so it fills indices 0..nrOfSegments, matching the
		// RoundToInt(nrOfSegments)+1 array length because nrOfSegments is already whole after
		// Ceil.
		for(int a=0;a<=nrOfSegments;a++)
		{
			// Gaussian envelope centred on the middle segment, so both ends stay near zero and the
			// arc bulges most halfway. With x=1, y=1 and density 10, the middle peak is
			// 10/(sqrt(2*pi)*10) ≈ 0.4.
			gauss_a[a]=amplitudey*(1/(Mathf.Sqrt(2*Mathf.PI)*amplitudex))*Mathf.Exp(-.5f*Mathf.Pow((a-nrOfSegments/2)/amplitudex,2));
			lastPosition[a]=Vector3.Lerp(startPoint,stopPoint,a/nrOfSegments);
		}

	}

	public virtual void MyStop()
	{
		// Destroying the child also removes lineRenderer2, which lives on it.
		Object.Destroy(glow);
		Object.Destroy(lineRenderer1);
		lineRenderer1=null;lineRenderer2=null;
	}

	public virtual void  Update () 
	{
		//if target or lineRenderer1 isn't set, quit
		if(!target || !lineRenderer1) return;

		//get start and stop point for the lineRenderer
		startPoint=transform.position;
		stopPoint=target.position;

		//Draw the thunderbolt
		if(transform.parent.FindChild("Coil").GetComponent<Renderer>().isVisible || target.transform.parent.FindChild("Coil").GetComponent<Renderer>().isVisible)
		{
			lineRenderer1.enabled=true;
			lineRenderer2.enabled=true;
			int a=0;
			for(a=0;a<=nrOfSegments;a++)
				Calc(a);
		
		} else {
			lineRenderer1.enabled=false;
			lineRenderer2.enabled=false;
		}
	}
	
	public virtual void MyUpdate()
	{
		//if target or lineRenderer1 isn't set, quit
		if(!target || !lineRenderer1) return;

		//get start and stop point for the lineRenderer
		startPoint=transform.position;
		stopPoint=target.position;
		
		//Kill Unitychan
		if(Vector3.Distance(startPoint,stopPoint)>=Vector3.Distance(startPoint,Player.player.transform.position)) {
			RaycastHit hit=new RaycastHit();
			// Linecast stops at the first collider, so anything between start and player shields
			// the player.
			if (Physics.Linecast(startPoint,stopPoint,out hit)){
				if(hit.transform.tag=="Player")
				    ((Player)hit.transform.GetComponent(typeof(Player))).Die();
				
			}
		}
	}

	public virtual bool Calc(int i)
	{
		//**segment 0
		//calculate position of the segment on a straight line (between start and stop point)
		Vector3 pos = Vector3.Lerp(startPoint,stopPoint,(float)(i/nrOfSegments));
		
		//randomize the position in a strip around the startPoint-stopPoint line
		// falloff is made by the shape of a gaussian (normal) distribution
		float rnd = gauss_a[i];
		rnd=Random.Range(-rnd,rnd);
		//smoothen randomization using the previously calculated position, so the curves aren't too sharp
		rnd=Mathf.Lerp(rnd,lastRand,internalSmooth);
		lastRand=rnd;
		
		//calculate sinusoid curve of the strip
		//amplifyd by the gaussian curve and parametized in script
		pos+= transform.up*(rnd+gauss_a[i]*sinAmplitude*Mathf.Sin( (float)(i/nrOfSegments) *2*Mathf.PI*freq+Time.time*phaseMod));
		
		//actual smoothening
		pos=Vector3.Lerp(pos,lastPosition[i],smooth);
		
		lastPosition[i]=pos;
		positionOfTheLastSegment=pos;
		lineRenderer1.SetPosition(i,pos);
		
		//**segment 1
		//calculate position of the segment on a straight line (between start and stop point)
		pos = Vector3.Lerp(startPoint,stopPoint,(float)(i/nrOfSegments));
		
		//calculate sinusoid curve along startPoint-stopPoint line
		pos+= transform.up*(gauss_a[i]*sinAmplitude*Mathf.Sin( (float)(i/nrOfSegments) *2*Mathf.PI*freq+Time.time*phaseMod));
		
		lineRenderer2.SetPosition(i,pos);
		
		return true;
	}
	
	public virtual void Main(){ }
}
