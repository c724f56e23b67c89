/*
 * Scatters decoration prefabs along a road. AddDecorations walks the road points from last to
 * first, decides per point and row whether each side gets a piece, and calls Decorate, which
 * raycasts to ground or sea, picks a prefab through PickDecorationArray and PickDecorationIndex
 * from the pools GenerateDecArrays fills, and drops clones that overlap recent ones. Series
 * counters, held unique pieces and the random-table counters persist between Decorate calls and
 * between runs. Draws use Random until firstTime is cleared, then cycle through randomValues and
 * randomPercentages. With dynamicDecorations, clones are filed by road slot and Update shows those
 * just ahead of the car.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class DecorationsGenerator : MonoBehaviour {

/// <summary>
/// Start, end and fork-end locations; GenerateDecArrays uses them as indices into locations to
/// build the six pools.
/// </summary>
[HideInInspector]
public LOCATIONS startLocation;
[HideInInspector]
public LOCATIONS endLocation;
[HideInInspector]
public LOCATIONS secondaryLocation;
public LOCATIONSDECORATIONS[] locations=new LOCATIONSDECORATIONS[7];      // the decorations configuration for each place, index 6 is ALL
/// <summary>
/// Display names, with All at index 6, the slot AssignDecorationsArray reads through
/// LOCATIONS.All_l6.
/// </summary>
[System.NonSerialized]
public static string[] LOCATIONS_string={"Rome","Civitavecchia","Bracciano","Piombino","Siena","Viareggio","All"};
public Decoration[] nightDecorations;                 // night ground decorations in all levels

/// <summary>
/// Sampled at i divided by the point count; a row is decorated only when its draw exceeds the curve
/// value, so a value of 0.8 leaves about one row in five decorated.
/// </summary>
public AnimationCurve decorationDensity;
public int decorationRows=1;                    // number of decorations per road side;
public float roadWidth=1f;                      // affects distance from road on which decorations spawn

/// <summary>
/// Snapshot of every clone placed so far, copied from placedDecorationsArray at the end of each
/// AddDecorations run.
/// </summary>
public GameObject[] placedDecorations;
/// <summary>
/// Layers the raycast in Decorate may hit; only hits on layers named ground or sea produce a
/// decoration.
/// </summary>
public LayerMask activeLayers;
/// <summary>
/// When set, AddDecorations yields a frame after each decorated row beyond the first ten points and
/// clears firstTime.
/// </summary>
public bool animateDecoration=false;
/// <summary>
/// When set, any pick flagged unique is dropped before placement.
/// </summary>
public bool skipUnique=false;
/// <summary>
/// Enables the per-slot filing in decorationsByIndex and decorationsForkByIndex and the
/// DecorationVisibility component on each clone.
/// </summary>
public bool dynamicDecorations=false;

private Array startSeaDecArr=new Array();   // bundle sea decorations of all locations, for current starting location
private Array end1SeaDecArr=new Array();     // bundle sea decorations of all locations, for current ending location
private Array end2SeaDecArr=new Array();     // bundle sea decorations of all locations, for current ending location
private Array startGroDecArr=new Array();   // bundle ground decorations of all locations, for current starting location
private Array end1GroDecArr=new Array();     // bundle ground decorations of all locations, for current ending location
private Array end2GroDecArr=new Array();     // bundle ground decorations of all locations, for current ending location
private Array placedDecorationsArray=new Array();                  // the bundle of currently placed decorations
/// <summary>
/// Parent for the clones; each AddDecorations call creates a new object named DECORATIONS here, the
/// name AddFoam searches for.
/// </summary>
private GameObject dParent;
/// <summary>
/// Slot 0 is never filled, and on forks the next three slots stay empty too, so readers must allow
/// null entries.
/// </summary>
public Array decorationsByIndex;                   // an array containing an array of placed decorations for each Road MPoint
public Array decorationsForkByIndex;                   // an array containing an array of placed decorations for each Road MPoint

/// <summary>
/// Right-side series: how many pieces remain, the variants they are drawn from and the row they
/// must match; the L fields mirror this for the left side.
/// </summary>
public int ongoingRSeries=0;
public Decoration[] rSeriesDecorations;
public int ongoingRSeriesRow=0;
public int ongoingLSeries=0;
public Decoration[] lSeriesDecorations;
public int ongoingLSeriesRow=0;

/// <summary>
/// A unique decoration that overlapped a neighbour is held per side with its row; until that row
/// comes up on that side, Decorate places nothing there. A row of -1 means none held yet.
/// </summary>
public Decoration uniqueHeldR;
public int rowUniqueHeldR=-1;
public Decoration uniqueHeldL;
public int rowUniqueHeldL=-1;

[HideInInspector]
public int seed=0;
/// <summary>
/// Set once the main road is finished; fork runs of AddDecorations wait on it.
/// </summary>
public bool decorationDone=false;

public MissionManager mm;
public FoamGenerator foamGen;

/// <summary>
/// After the first pass each draw advances currentRandomValue modulo randomNUMS, so both tables
/// need at least randomNUMS entries; randomPercentages has its own counter, used only for rarity
/// checks.
/// </summary>
public float[] randomValues;                        // value between 0 and 1 to extract random decoration
public float[] randomPercentages;
public int currentRandomValue=0;
public int currentRandomPercentage=0;
public int randomNUMS=150;
/// <summary>
/// True until AddDecorations clears it; while true every draw uses Random instead of the tables.
/// </summary>
public bool firstTime=true;

public void Start () {
    // Quality 0 places two rows per road side instead of the configured count.
    if(GameClass.quality==0)decorationRows=2;

    // Gives foam to water decorations already in the scene under an object named DECORATIONS.
    AddFoam();

}

// Shows the pieces of the next 20 points ahead of the player (DecorationVisibility's reach), so
// those hidden past the first points come back as the car nears them.
public void Update(){
    car playerCar=mm.rg.playerCar;
    // Forks file their pieces in their own slot array, so the car's branch state picks which one
    // to read.
    Array byIndex=playerCar.onBranch ? decorationsForkByIndex : decorationsByIndex;
    if(byIndex==null) return;
    // Car progress scaled to the slot count: 0.5 on a 200-slot road gives slot 100, so slots 100
    // to 119 are shown.
    int carIndex=Mathf.FloorToInt((float)playerCar.currentPathPercentRight*byIndex.length);
    for(int i=carIndex; i<Mathf.Min(carIndex+20, byIndex.length); i++){
        Array pieces=(Array)byIndex[i];
        // Empty slots stay null, hence the check.
        if(pieces!=null) for(int j=0; j<pieces.length; j++) ((DecorationVisibility)pieces[j]).Show();
    }
}

public void AddFoam(){
    // Runs only when no FOAM object exists, and hands the meshes of every water-type decoration
    // under DECORATIONS to the foam generator.
    GameObject foamDec = GameObject.Find("FOAM");
    if(foamDec==null){
        GameObject decorations=GameObject.Find("DECORATIONS");
        if(decorations!=null){
            Decoration[] decorationScripts=GameObject.Find("DECORATIONS").transform.GetComponentsInChildren<Decoration>();
            for(int i=0; i<decorationScripts.Length; i++)
                if(decorationScripts[i].terrainType==TERRAINTYPES.isWater)
                    foamGen.AddFoam(decorationScripts[i].decorationMeshes);
        }
    }
}

/// <summary>
/// Builds one ground and one sea pool for each of the start, end and secondary locations, each
/// extended with the All slot's entries; Decorate reads these, so this has to run before
/// AddDecorations for the pools to hold anything.
/// </summary>
public void GenerateDecArrays(){

    startSeaDecArr=AssignDecorationsArray(locations[(int)startLocation].seaDecorations, false);
    end1SeaDecArr=AssignDecorationsArray(locations[(int)endLocation].seaDecorations, false);
    end2SeaDecArr=AssignDecorationsArray(locations[(int)secondaryLocation].seaDecorations, false);
    startGroDecArr=AssignDecorationsArray(locations[(int)startLocation].groundDecorations, true);
    end1GroDecArr=AssignDecorationsArray(locations[(int)endLocation].groundDecorations, true);
    end2GroDecArr=AssignDecorationsArray(locations[(int)secondaryLocation].groundDecorations, true);

    // At night the ground pools also offer the night decorations.
    if(PaletteManager.isNightTime){
        startGroDecArr=startGroDecArr.Concat(nightDecorations);
        end1GroDecArr=end1GroDecArr.Concat(nightDecorations);
        end2GroDecArr=end2GroDecArr.Concat(nightDecorations);
    }

}

/// <summary>
/// Appends the All slot's ground or sea list, chosen by the ground flag, to the given location
/// list.
/// </summary>
public Array AssignDecorationsArray(Decoration[] DecArray, bool ground){
    Array usedDecorations=DecArray;
    
    if(ground) usedDecorations=usedDecorations.Concat(locations[(int)LOCATIONS.All_l6].groundDecorations);
    else usedDecorations=usedDecorations.Concat(locations[(int)LOCATIONS.All_l6].seaDecorations);
    return usedDecorations;
}

/// <summary>
/// Coroutine that decorates one road. A fork run waits frame by frame until the main road run has
/// set decorationDone, so the series, held-unique and recent-placement state it starts from is what
/// the main road left behind.
/// </summary>
public IEnumerator AddDecorations (Transform[] roadMPoints, bool mainRoad, int mainRoadLength, float waterStart, float waterEnd, int waterDirection, car playerCar) {

    while(!mainRoad && !decorationDone) yield return null;

    // One slot per road point; the point at i is filed in slot Length-i, so the last point lands
    // in slot 1 and slot 0 stays empty.
    if(dynamicDecorations)
        if(mainRoad) decorationsByIndex=new Array(roadMPoints.Length);
        else decorationsForkByIndex=new Array(roadMPoints.Length);

    dParent= new GameObject("DECORATIONS");

    // Walks from the last point down to 1; point 0 is never decorated.
    for (int i = roadMPoints.Length-1; i > 0; i--) {

        // On forks the last three points get no decorations.
        if(i>roadMPoints.Length-4 && !mainRoad)continue;  
        if(dynamicDecorations)
            if(mainRoad) decorationsByIndex[roadMPoints.Length-i]=new Array();
            else decorationsForkByIndex[roadMPoints.Length-i]=new Array();

        for (int p = 0; p < decorationRows; p++) {

            bool skipStopR=false;
            bool skipStopL=false;
            int skipRange=2;

            if(MissionManager.challenge==8 && i > roadMPoints.Length-5){    // viareggio 2 - do not cover the coast with decorations
                // The right side is cleared on every row, the left only on the row next to the
                // road.
                skipStopR=true;
                if(p==0)skipStopL=true;
            }

            // With skipRange 2 this checks points i-3 to i+1; a stop or fork road block among them
            // blocks the side it faces, positive X scale meaning right and anything else left.
            for(int j=-skipRange-1; j<skipRange; j++){
                
                int newIndex=i+j;
                if(newIndex>-1 && newIndex < roadMPoints.Length){
                    RoadBlock roadBlockCheck=roadMPoints[i+j].transform.parent.GetComponent<RoadBlock>();
                    if(roadBlockCheck.isStop || roadBlockCheck.isFork){
                        if(roadBlockCheck.transform.localScale.x > 0)skipStopR=true;   
                        else skipStopL=true;   
                    }
                }
                // Also blocks one side near the water's ends: with 100 points and waterStart 0.25
                // the mark is 75+3=78, so points 77 to 81 skip; waterDirection -1 picks the left
                // side, anything else the right.
                if(newIndex==Mathf.FloorToInt(roadMPoints.Length*(1-waterStart)) +3 || newIndex==Mathf.FloorToInt(roadMPoints.Length*(1-waterEnd)) -6){
                    if(waterDirection==-1)skipStopL=true;
                    else skipStopR=true;
                }
            }
               
            // density curve
            currentRandomValue=(currentRandomValue+1)%randomNUMS;
            // One draw per row decides both sides together.
            bool densityGood=false;
            if(firstTime)densityGood=(Random.value > decorationDensity.Evaluate(i*1.0f/roadMPoints.Length));
            else densityGood=(randomValues[currentRandomValue] > decorationDensity.Evaluate(i*1.0f/roadMPoints.Length));

            if(densityGood) {                
                if(!skipStopR){
                    // Row p sits (1+2p) times the point's X scale times roadWidth out along its
                    // local X: with scale 4 and roadWidth 1, row 0 is 4 units out and row 1 is 12.
                    Vector3 randomPointR = roadMPoints[i].position + roadMPoints[i].TransformDirection(new Vector3(roadMPoints[i].lossyScale.x*(1+2*p)*roadWidth, 0, 0));
                    Decorate(randomPointR, roadMPoints[i], 0, i, mainRoadLength, mainRoad, true, p, roadMPoints, playerCar);
                }
                if(!skipStopL){
                    Vector3 randomPointL = roadMPoints[i].position + roadMPoints[i].TransformDirection(new Vector3(roadMPoints[i].lossyScale.x*(-1-2*p)*roadWidth, 0, 0));
                    // Left pieces pass reverse 180, which turns fixed-rotation prefabs by 180
                    // degrees and flips the row-0 offset direction in Decorate.
                    Decorate(randomPointL, roadMPoints[i], 180, i, mainRoadLength, mainRoad, false, p, roadMPoints, playerCar);
                }
                // The first ten points from the end are decorated without yielding; after that
                // each decorated row waits a frame, and table draws replace Random for the rest of
                // this run and for later runs.
                if(i<roadMPoints.Length-10 && animateDecoration){    firstTime=false;  yield return null; }
            }
        }

    }
    // Releases any fork run waiting at the top.
    if(mainRoad)decorationDone=true;
    // Copies every clone placed so far, including those from earlier runs, into the public array.
    placedDecorations= (GameObject[]) placedDecorationsArray.ToBuiltin(typeof(GameObject));
   }

/// <summary>
/// Places at most one clone for a side and row at a road point, or none when the ray misses, the
/// layer is neither ground nor sea, a held unique blocks the slot, or the clone overlaps a recent
/// one.
/// </summary>
public void Decorate(Vector3 randomPoint, Transform point, int reverse, int index, int roadLength, bool mainRoad, bool right, int row, Transform[] roadMPoints, car playerCar){
    Decoration decoration=null;
    int variant=0;
    Array variants=null;
    bool isUnique=false;
    RaycastHit hit;
    Ray ray;
    // Starts 10 units above the point and casts 15 units along the generator's down axis; with an
    // unrotated generator that reaches 5 units below the point.
    ray = new Ray(randomPoint+new Vector3(0,10,0), -transform.up);
    if(right)Debug.DrawLine(randomPoint+new Vector3(0,1,0), randomPoint, Color.red);
    else Debug.DrawLine(randomPoint+new Vector3(0,1,0), randomPoint, Color.green);

    if (Physics.Raycast(ray, out hit, 15, activeLayers.value)) {  // return only if the decoration is close to ground/sea
            if (hit.collider != null) {
                randomPoint = hit.point;
                Array decorationsArray=null;
                Array decorationsArray2=null;
                // Ground and sea each have their own start pool; the second pool is the end
                // location's for the main road and the secondary location's for forks.
                if (LayerMask.LayerToName(hit.collider.gameObject.layer) == "ground"){
                    decorationsArray=startGroDecArr;
                    if (mainRoad) decorationsArray2=end1GroDecArr;
                    else decorationsArray2=end2GroDecArr;
                }
                else if (LayerMask.LayerToName(hit.collider.gameObject.layer) == "sea"){
                    decorationsArray=startSeaDecArr;
                    if (mainRoad) decorationsArray2=end1SeaDecArr;
                    else decorationsArray2=end2SeaDecArr;
                }
                else return;
                // Pick decoration
                bool fromStartLocation=PickDecorationArray(decorationsArray, decorationsArray2, index, roadLength);
                variant=0;
                variants=null;
                if (fromStartLocation){
                    variant=PickDecorationIndex(decorationsArray, index, roadLength, right, fromStartLocation, row);
                    variants=decorationsArray;
                }
                else{
                    variant=PickDecorationIndex(decorationsArray2, index, roadLength, right, fromStartLocation, row);
                    variants=decorationsArray2;
                }
                decoration=variants[variant] as Decoration;
                // With skipUnique set, unique picks are dropped here before any series or hold
                // logic.
                if(skipUnique && decoration.unique)return;
                // Marks the pick as freshly taken from the pool, so a unique one can be removed
                // from it by index later; a held unique clears this because it has already left
                // the pool.
                isUnique=true;
                if(right){  // if i spawn a decoration that is part of a series
                    // The first series piece is placed as picked and opens the run; the next
                    // decoration.series placements on the same side and row come from
                    // serieVariant, so a series of 3 yields the opener plus three variants.
                    if(ongoingRSeries==0 && decoration.series>0){
                        ongoingRSeries=decoration.series;
                        rSeriesDecorations=decoration.serieVariant;
                        ongoingRSeriesRow=row;                            
                    } else if(ongoingRSeries>0 && row==ongoingRSeriesRow){
                        currentRandomValue=(currentRandomValue+1)%randomNUMS;
                        if(firstTime) decoration=rSeriesDecorations[Random.Range(0, rSeriesDecorations.Length)];
                        else decoration=rSeriesDecorations[Mathf.FloorToInt(randomValues[currentRandomValue]*rSeriesDecorations.Length)];
                        if(decoration.unique)
                            Debug.LogError("Unique decorations cannot be part of a series!");
                        ongoingRSeries--;
                    }
                    // A held unique overrides the series pick; calls on other rows of this side
                    // place nothing until the held row comes back.
                    if(uniqueHeldR!=null){   // unique held
                        if(row==rowUniqueHeldR){     // spawn only if i'm at the right position
                            decoration=uniqueHeldR;
                            isUnique=false;
                            uniqueHeldR=null;
                        } else return;
                    }
                    if(uniqueHeldL!=null && row==0) return;   // if is already blocked by a unique on the other side, skip the center decoration to not block the road
                } else{
                    // The left side mirrors the right with the L fields.
                    if(ongoingLSeries==0 && decoration.series>0){
                        ongoingLSeries=decoration.series;
                        lSeriesDecorations=decoration.serieVariant;
                        ongoingLSeriesRow=row;
                         
                    } else if(ongoingLSeries>0 && row==ongoingLSeriesRow){
                        currentRandomValue=(currentRandomValue+1)%randomNUMS;
                        if(firstTime)decoration=lSeriesDecorations[Random.Range(0, lSeriesDecorations.Length)];
                        else decoration=lSeriesDecorations[Mathf.FloorToInt(randomValues[currentRandomValue]*lSeriesDecorations.Length)];
                        if(decoration.unique)
                            Debug.LogError("Unique decorations cannot be part of a series!");
                        ongoingLSeries--;
                    }
                    if(uniqueHeldL!=null){   // unique held
                        if(row==rowUniqueHeldL){     // spawn only if i'm at the right position
                            decoration=uniqueHeldL;
                            isUnique=false;   
                            uniqueHeldL=null;
                        } else return;
                    }
                    if(uniqueHeldR!=null && row==0) return;   // if is already blocked by a unique on the other side, skip the center decoration to not block the road
                }
            }

            Quaternion toBeRotatedWithAngle=Quaternion.identity;
            // Random yaw replaces the prefab rotation; otherwise the prefab rotation is kept and
            // turned by reverse degrees.
            if(decoration.randomRotation){
                if(firstTime) toBeRotatedWithAngle = Quaternion.Euler(0,Random.Range(0,360),0);
                else{
                    currentRandomValue=(currentRandomValue+1)%randomNUMS;
                    toBeRotatedWithAngle = Quaternion.Euler(0,randomValues[currentRandomValue]*360,0);
                }
            } else toBeRotatedWithAngle=decoration.transform.rotation*Quaternion.Euler(0,reverse,0);

            Vector3 position=Vector3.zero;
            // Only the row next to the road is pushed further out by distanceFromRoadCenter along
            // the point's right axis, outward on each side; outer rows sit at the hit point.
            if(row==0){ 
                if(reverse==0) position = randomPoint + point.right * decoration.distanceFromRoadCenter;
                else position = randomPoint - point.right * decoration.distanceFromRoadCenter;
            }else {
                if(reverse==0) position = randomPoint;
                else position = randomPoint;
            }

            GameObject clone = Instantiate<GameObject>(decoration.gameObject);
            clone.transform.position = position;
            // The chosen rotation is applied relative to the road point's orientation.
            clone.transform.rotation = point.rotation * toBeRotatedWithAngle;

            Decoration cloneDecorationScript=clone.GetComponent<Decoration>();
            // Tags the clone with the RoadBlock that owns this road point.
            cloneDecorationScript.assignedToRoadblock = roadMPoints[index].transform.parent.gameObject.GetComponent<RoadBlock>();
            
            // COMPARE COLLISIONERS TO SEE IF TOO CLOSE
            int nDecorationsToCheck=Mathf.Min(10*decorationRows, placedDecorationsArray.length);
            BoxCollider cloneCollider=clone.GetComponent<Decoration>().decorationMeshes[0].gameObject.GetComponent<Collider>() as BoxCollider;
            for(int st=0; st<nDecorationsToCheck; st++){
                int selection=placedDecorationsArray.length-1-st;
                GameObject placedClone= placedDecorationsArray[selection] as GameObject;
                BoxCollider placedCollider=placedClone.GetComponent<Decoration>().decorationMeshes[0].gameObject.GetComponent<Collider>() as BoxCollider;

                if(cloneCollider!=null && placedCollider!=null){
                    if(cloneCollider.bounds.Intersects(placedCollider.bounds)){
                        // An overlapping normal piece is dropped; an overlapping unique is held
                        // for this side and row and retried at a later point, and is taken out of
                        // the pool only if freshly picked.
                        if(!decoration.unique){Destroy(clone);return;}
                        else{
                            if(right){
                                uniqueHeldR=decoration;
                                rowUniqueHeldR=row;
                            } else {
                                uniqueHeldL=decoration;
                                rowUniqueHeldL=row;
                            }
                            if(isUnique)variants.RemoveAt(variant);    // remove it from the array of decorations
                            Destroy(clone);
                            return;
                        }
                    }
                }else Debug.Log(clone.name + " or " + placedClone.name +" decorations are missing a collider");
            }
            // A unique placed straight from the pool is removed there, so that pool cannot offer
            // it again.
            if(decoration.unique){
                if(isUnique)variants.RemoveAt(variant);    // remove it from the array of decorations
            }

            currentRandomValue=(currentRandomValue+1)%randomNUMS;
            float newScale=0;
            // Both branches scale within 1 plus or minus randomSize: with randomSize 0.2 and a
            // table value of 0.75 the factor is 0.8+0.3=1.1.
            if(firstTime)newScale=1+Random.Range(-decoration.randomSize,decoration.randomSize);
            else newScale=1-decoration.randomSize+(randomValues[currentRandomValue]*2*decoration.randomSize);
            clone.transform.localScale=clone.transform.localScale*newScale;

            if(cloneDecorationScript.avoidGrid){    // I will spawn decorations close to road but adding a noise over X,Z position so player waits less but entering tunnels feel cooler
                float noise=cloneDecorationScript.noiseVariance;
                float spanX=0;
                float spanZ=0;
                if(firstTime){
                    spanX = Random.Range(-noise, noise);
                    spanZ = Random.Range(-noise, noise);
                }else {
                    currentRandomValue=(currentRandomValue+1)%randomNUMS;
                    // Each axis shifts by up to noiseVariance in world X and Z: noise 2 and a
                    // table value of 0.25 give -2+1=-1.
                    spanX = -noise+randomValues[currentRandomValue]*2*noise;
                    currentRandomValue=(currentRandomValue+1)%randomNUMS;
                    spanZ = -noise+randomValues[currentRandomValue]*2*noise;
                }
                clone.transform.position += new Vector3(spanX, 0, 0);
                clone.transform.position += new Vector3(0, 0, spanZ);
            }

            clone.transform.parent = dParent.transform;
            // Decorations naming a point of interest are registered with the mission manager.
            if(cloneDecorationScript.pointOfInterest!=string.Empty) mm.addPOI(cloneDecorationScript);
            // Water pieces get foam here, as AddFoam does for pieces already in the scene.
            if(cloneDecorationScript.terrainType==TERRAINTYPES.isWater) foamGen.AddFoam(cloneDecorationScript.decorationMeshes);
            // No delay on the first pass; later passes take a table value.
            float decorationDelay=0;
            if(!firstTime){
                currentRandomValue=(currentRandomValue+1)%randomNUMS;
                decorationDelay=randomValues[currentRandomValue];
            }
            cloneDecorationScript.Initialize(firstTime, decorationDelay);
            
            // hide decoration if far
            if(dynamicDecorations){
                DecorationVisibility decVis=(DecorationVisibility)clone.AddComponent(typeof (DecorationVisibility));
                // Same slot AddDecorations allocated for this point; DecorationVisibility hides
                // slots past 15 after three seconds and Update shows them again as the car nears.
                int invertedIndex=roadMPoints.Length-index;
                decVis.index=invertedIndex;
                decVis.playerCar=playerCar;
                if(mainRoad)((Array)decorationsByIndex[invertedIndex]).Push(decVis);
                else ((Array)decorationsForkByIndex[invertedIndex]).Push(decVis);    
            }

            // Recorded for the overlap checks of later placements and for placedDecorations.
            placedDecorationsArray.Push(clone);

            if(MissionManager.challenge==8 && clone.name.StartsWith("viareggioDeco")){ // deactivate decorations for viareggio 2 by default
                clone.SetActive(false);
            }
        }   
}

/// <summary>
/// Returns true when the start pool should be used: the covered share (roadLength-index)/roadLength
/// is compared with a threshold that both branches draw between 0.25 and 0.75. With roadLength 100,
/// index 80 gives 0.2 and always picks start; index 20 gives 0.8 and always picks the second pool;
/// shares in between go either way.
/// </summary>
public bool PickDecorationArray(Array startDecorationsArray, Array endDecorationsArray, int distanceIndex, int roadLength){
    bool fromStartLocation=false;
    currentRandomValue=(currentRandomValue+1)%randomNUMS;
    float threshold=0;
    if(firstTime)threshold=0.5f+Random.Range(-0.25f,0.25f);
    else threshold=0.5f+(-0.25f+randomValues[currentRandomValue]*0.5f);

    distanceIndex = roadLength - distanceIndex;

    if((distanceIndex*1.0f/roadLength) < threshold) 
        fromStartLocation=true;
    return fromStartLocation;
}

/// <summary>
/// Tries up to 150 random entries and returns the first whose rarity check passes, whose row range
/// includes row (inclusive) and whose distanceFromStart range strictly contains slotPercentage; a
/// null entry returns 0 at once.
/// </summary>
public int PickDecorationIndex(Array chosenDecorationArray, int distanceIndex, int roadLength, bool right, bool fromStartLocation, int row){

    int maxPicks=150;
    int picksCounter=0;
    int selection=0;
    float slotPercentage=0;
    // With roadLength 100 and index 80 the share is 0.2, or 0.8 when the second pool is used.
    distanceIndex = roadLength - distanceIndex;
    // With fromStartLocation true, the share used is distance done; otherwise it is distance left, for
    // the end location's distanceFromStart ranges.
    if (fromStartLocation)slotPercentage = (distanceIndex*1.0f/roadLength);
    else slotPercentage = 1-(distanceIndex*1.0f/roadLength);

    while (picksCounter<maxPicks){  // infinite loop safeGuard
        picksCounter++;
        if(firstTime)selection=Random.Range(0, chosenDecorationArray.length);  // use random instantiation if first time
        else{
            currentRandomValue=(currentRandomValue+1)%randomNUMS;
            selection=Mathf.FloorToInt(randomValues[currentRandomValue]*chosenDecorationArray.length);
        }
        Decoration tempDec;
        if (chosenDecorationArray[selection]!=null) tempDec=chosenDecorationArray[selection] as Decoration;
        else {
            Debug.Log("Missing decoration at " + selection +" in "+chosenDecorationArray);
            return 0;
        }
        
        bool raritySatisfied=false;
        // Higher rarity means fewer passes: rarity 0.9 passes about one draw in ten.
        if(firstTime)raritySatisfied=(tempDec.rarity < Random.value);
        else{
            // Rarity draws use randomPercentages with their own counter, separate from the
            // selection draws.
            currentRandomPercentage=(currentRandomPercentage+1)%randomNUMS;
            raritySatisfied=tempDec.rarity < randomPercentages[currentRandomPercentage];
        }

        if (raritySatisfied
            && (row >= tempDec.rowSpawnMin && row <= tempDec.rowSpawnMax)
            && (slotPercentage > tempDec.distanceFromStart.x && slotPercentage < tempDec.distanceFromStart.y)      ){    // if slot percentage is not within spawn range, jump to the new iteration
            return selection;
        }
    }
    
    // After 150 failed tries the last pick is returned even though it failed the checks.
    return selection;
}

public void Main () {}
}
