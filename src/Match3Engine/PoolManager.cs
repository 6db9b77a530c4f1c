/*
 * Keeps one reusable pool for each kind of board piece and visual effect, each backed by a prefab
 * prototype assigned in the Inspector. Init makes sure a parent transform exists. InitPools then
 * builds every pool with a factory that instantiates the prototype and returns one component from
 * the copy. Precache fills a few effect pools ahead of play. Coloured pieces and effects get one
 * pool per colour, kept in lists indexed by colour, while single-kind objects get one pool each,
 * all reached through properties that stay null until Init has run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Match3Engine
{
    public class PoolManager : MonoSingleton<PoolManager>
    {
        /// <summary>
        /// Parent passed to every pool. If it is left empty, Init creates a child named Pools, so
        /// every pool always receives a non-null parent.
        /// </summary>
        public Transform container;

        /// <summary>
        /// The prototype lists are indexed by colour inside the factories below, so each needs
        /// enough entries for its loop: six for Berry and Lizard.
        /// </summary>
        [Header("Prototypes:")]
        public List<GameObject> Berry_Prototypes;
        /// <summary>
        /// Bomb_Prototypes needs four entries, one for each bomb colour the loop creates.
        /// </summary>
        public List<GameObject> Bomb_Prototypes;
        public GameObject       Rainbow_Prototype;
        public GameObject       Juice_Prototype;
        public GameObject       Acorn_Prototype;
        public GameObject       Cap_Prototype;
        public List<GameObject> Lizard_Prototypes;
        public GameObject       Honey_Prototype;
        public GameObject       Firework_Prototype;
        /// <summary>
        /// CollectChip and CollectRollerChip prototypes are read as EffectBase, not
        /// ParticleEffectBase.
        /// </summary>
        public GameObject       CollectChip_Prototype;
        public GameObject       CollectRollerChip_Prototype;
        /// <summary>
        /// BerryCrushEffect_Prototypes needs six entries, GrassCrushEffect_Prototypes two, and
        /// BombCrushEffect_Prototypes and BombBlotEffect_Prototypes four each, matching the second
        /// colour loop.
        /// </summary>
        public List<GameObject> BerryCrushEffect_Prototypes;
        public List<GameObject> GrassCrushEffect_Prototypes;
        public List<GameObject> BombCrushEffect_Prototypes;
        public List<GameObject> BombBlotEffect_Prototypes;
        public GameObject       BombAppearEffect_Prototype;
        public GameObject       RainbowCrushEffect_Prototype;
        public GameObject       RainbowMixCrushEffect_Prototype;
        public GameObject       RainbowChipsDefeatEffect_Prototype;
        /// <summary>
        /// This prototype must carry a SmoothLightning component, unlike the other effect
        /// prototypes.
        /// </summary>
        public GameObject       RainbowLightning_Prototype;
        public GameObject       LockCrushEffect_Prototype;
        public GameObject       IceCrushEffect_Prototype;
        public GameObject   BlockCrushEffect_Prototype;
        public GameObject   StoneCrushEffect_Prototype;
        public GameObject   HoneyCrushEffect_Prototype;
        public GameObject   BottleCrushEffect_Prototype;
        public GameObject SoilCrushEffect_Prototype;
        public GameObject   ColorBoxCrushEffect_Prototype;
        public GameObject   FireworkCrushEffect_Prototype;
        /// <summary>
        /// FireworkDebris and HammerBoosterEffect prototypes are read as EffectBase, while the
        /// crush prototypes around them are read as ParticleEffectBase.
        /// </summary>
        public GameObject   FireworkDebrisEffect_Prototype;
        public GameObject   HammerBoosterEffect_Prototype;
        public GameObject   HammerBoosterCrushEffect_Prototype;
        public GameObject   FlyCoin_Prototype;
        public GameObject   FlyEnergy_Prototype;
        public GameObject   FlyHoney_Prototype;
        public GameObject FlyParticle_Prototype;
        /// <summary>
        /// The ladybug prototype is read as EffectBase, and the other fly prototypes are read as
        /// ParticleEffectBase.
        /// </summary>
        public GameObject FlyLadybug_Prototype;
        public GameObject BombCollect_Prototype;
        public GameObject GroundCoin_Prototype;
        
        /// <summary>
        /// Per-colour lists follow the prototype list indices: after InitPools, Berry_Pools and
        /// Lizard_Pools hold six pools and Bomb_Pools holds four.
        /// </summary>
        public List<UnityPool<Berry>>   Berry_Pools     { get; protected set; }
        public List<UnityPool<Bomb>>    Bomb_Pools      { get; protected set; }
        public UnityPool<Rainbow>       Rainbow_Pool    { get; protected set; }
        public UnityPool<Juice>         Juice_Pool      { get; protected set; }
        public UnityPool<Acorn>         Acorn_Pool      { get; protected set; }
        public UnityPool<Cap>           Cap_Pool        { get; protected set; }
        public List<UnityPool<Lizard>>  Lizard_Pools    { get; protected set; }
        public UnityPool<Honey>    Honey_Pool     { get; protected set; }
        public UnityPool<Firework> Firework_Pool  { get; protected set; }

        /// <summary>
        /// These two pools hand out EffectBase, so their prototypes only need that component.
        /// </summary>
        public UnityPool<EffectBase> CollectChip_Pool       { get; protected set; }
        public UnityPool<EffectBase> CollectRollerChip_Pool       { get; protected set; }

        /// <summary>
        /// After InitPools these lists hold six berry crush, two grass crush, four bomb crush and
        /// four bomb blot pools.
        /// </summary>
        public List<UnityPool<ParticleEffectBase>> BerryCrushEffect_Pools   { get; protected set; }
        public List<UnityPool<ParticleEffectBase>> GrassCrushEffect_Pools   { get; protected set; }
        public List<UnityPool<ParticleEffectBase>> BombCrushEffect_Pools    { get; protected set; }
        public List<UnityPool<ParticleEffectBase>> BombBlotEffect_Pools     { get; protected set; }
        public UnityPool<ParticleEffectBase> BombAppearEffect_Pool          { get; protected set; }
        public UnityPool<ParticleEffectBase> RainbowCrushEffect_Pool        { get; protected set; }
        public UnityPool<ParticleEffectBase> RainbowMixCrushEffect_Pool     { get; protected set; }
        public UnityPool<ParticleEffectBase> RainbowChipsDefeatEffect_Pool  { get; protected set; }
        /// <summary>
        /// Typed to SmoothLightning, so callers get that component without a further lookup.
        /// </summary>
        public UnityPool<SmoothLightning>    RainbowLightning_Pool          { get; protected set; }
        public UnityPool<ParticleEffectBase> LockCrushEffect_Pool           { get; protected set; }
        public UnityPool<ParticleEffectBase> IceCrushEffect_Pool            { get; protected set; }

        public UnityPool<ParticleEffectBase> BlockCrushEffect_Pool          { get; protected set; }
        public UnityPool<ParticleEffectBase>  StoneCrushEffect_Pool         { get; protected set; }
        public UnityPool<ParticleEffectBase> HoneyCrushEffect_Pool          { get; protected set; }
        public UnityPool<ParticleEffectBase> BottleCrushEffect_Pool         { get; protected set; }
        public UnityPool<ParticleEffectBase> SoilCrushEffect_Pool           { get; protected set; }
        public UnityPool<ParticleEffectBase> ColorBoxCrushEffect_Pool       { get; protected set; }
        public UnityPool<ParticleEffectBase> FireworkCrushEffect_Pool       { get; protected set; }
        /// <summary>
        /// Firework debris, hammer booster and ladybug pools hold EffectBase; every other effect
        /// pool here holds ParticleEffectBase.
        /// </summary>
        public UnityPool<EffectBase> FireworkDebrisEffect_Pool              { get; protected set; }
        public UnityPool<EffectBase> HammerBoosterEffect_Pool               { get; protected set; }
        public UnityPool<ParticleEffectBase> HammerBoosterCrushEffect_Pool  { get; protected set; }
        public UnityPool<ParticleEffectBase> FlyCoin_Pool                   { get; protected set; }
        public UnityPool<ParticleEffectBase> FlyEnergy_Pool                 { get; protected set; }
        public UnityPool<ParticleEffectBase> FlyHoney_Pool                  { get; protected set; }
        public UnityPool<ParticleEffectBase> FlyParticle_Pool               { get; protected set; }
        public UnityPool<EffectBase> FlyLadybug_Pool                        { get; protected set; }
        public UnityPool<ParticleEffectBase> BombCollect_Pool               { get; protected set; }
        public UnityPool<ParticleEffectBase> GroundCoin_Pool                { get; protected set; }

        /// <summary>
        /// Order matters here: the container must exist before InitPools hands it to every pool,
        /// and Precache uses pools that exist only after InitPools.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            
            if (container == null)
            {
                var containerGo = new GameObject("Pools");
                container = containerGo.transform;
                // Passing false for worldPositionStays makes the new object's local position,
                // rotation and scale identity under this manager instead of keeping its world
                // transform.
                container.SetParent(transform, false);
            }
            
            InitPools();
            
            Precache();
        }

        /// <summary>
        /// Every factory instantiates its prototype and returns the component of the pool's type
        /// via GetComponent, which yields null if the prototype lacks that component.
        /// </summary>
        protected void InitPools()
        {
            Berry_Pools = new List<UnityPool<Berry>>();
            Bomb_Pools = new List<UnityPool<Bomb>>();
            Lizard_Pools = new List<UnityPool<Lizard>>();

            // One pass builds six berry pools, six lizard pools and four bomb pools, named Berry0
            // to Berry5 and BombR0 to BombR3 from i.
            for (int i=0; i<6; i++)
            {
                // A per-iteration copy for the lambdas: a C# for loop shares one variable across
                // iterations, so factories capturing i would all read 6 once the loop ends and
                // index past the lists.
                int clr = i;
                Berry_Pools.Add(new UnityPool<Berry>(() =>
                    {
                        GameObject go = GameObject.Instantiate(Berry_Prototypes[clr]);
                        return go.GetComponent<Berry>();
                    }, container, "Berry"+i));

                // Lizard pools are created without a name argument, unlike the berry and bomb
                // pools.
                Lizard_Pools.Add(new UnityPool<Lizard>(() =>
                    {
                        GameObject go = GameObject.Instantiate(Lizard_Prototypes[clr]);
                        return go.GetComponent<Lizard>();
                    }, container));

                // Only colours 0 to 3 have bombs, so Bomb_Pools index n pairs with Bomb_Prototypes
                // index n.
                if (i < 4)
                {
                    Bomb_Pools.Add(new UnityPool<Bomb>(() =>
                    {
                        GameObject go = GameObject.Instantiate(Bomb_Prototypes[clr]);
                        return go.GetComponent<Bomb>();
                    }, container, "BombR" + i));
                }
            }

            // Each single-kind piece gets one pool named after its kind.
            Rainbow_Pool = new UnityPool<Rainbow>(() =>
                {
                    GameObject go = GameObject.Instantiate(Rainbow_Prototype);
                    return go.GetComponent<Rainbow>();
                }, container, "Rainbow");

            Juice_Pool = new UnityPool<Juice>(() =>
                {
                    GameObject go = GameObject.Instantiate(Juice_Prototype);
                    return go.GetComponent<Juice>();
                }, container, "Juice");

            Acorn_Pool = new UnityPool<Acorn>(() =>
                {
                    GameObject go = GameObject.Instantiate(Acorn_Prototype);
                    return go.GetComponent<Acorn>();
                }, container, "Acorn");

            Honey_Pool = new UnityPool<Honey>(() =>
            {
                GameObject go = GameObject.Instantiate(Honey_Prototype);
                return go.GetComponent<Honey>();
            }, container, "Honey");

            Cap_Pool = new UnityPool<Cap>(() =>
            {
                GameObject go = GameObject.Instantiate(Cap_Prototype);
                return go.GetComponent<Cap>();
            }, container, "Cap");

            Firework_Pool = new UnityPool<Firework>(() =>
            {
                GameObject go = GameObject.Instantiate(Firework_Prototype);
                return go.GetComponent<Firework>();
            }, container, "Firework");

            // Collect effects go through EffectBase pools, so their prototypes need no particle
            // component.
            CollectChip_Pool = new UnityPool<EffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(CollectChip_Prototype);
                    return go.GetComponent<EffectBase>();
                }, container, "CollectChip");

            CollectRollerChip_Pool = new UnityPool<EffectBase>(() =>
            {
                GameObject go = GameObject.Instantiate(CollectRollerChip_Prototype);
                return go.GetComponent<EffectBase>();
            }, container, "CollectRollerChip");

            // These lists start empty and are filled only in the colour loop below, so their Count
            // equals the number of pools added there.
            BerryCrushEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            GrassCrushEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            BombCrushEffect_Pools  = new List<UnityPool<ParticleEffectBase>>();
            BombBlotEffect_Pools   = new List<UnityPool<ParticleEffectBase>>();

            for (int i = 0; i < 6; i++)
            {
                // Per-iteration copy captured by the factories, as with clr above.
                int clr = i;
                BerryCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() =>
                    {
                        GameObject go = GameObject.Instantiate(BerryCrushEffect_Prototypes[clr]);
                        return go.GetComponent<ParticleEffectBase>();
                    }, container, "BerryCrush"+i));

                // Grass crush has only two variants, so its list holds indices 0 and 1.
                if (i < 2)
                {
                    GrassCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() =>
                        {
                            GameObject go = GameObject.Instantiate(GrassCrushEffect_Prototypes[clr]);
                            return go.GetComponent<ParticleEffectBase>();
                        }, container));
                }

                // Bomb crush and bomb blot follow the four bomb colours, 0 to 3.
                if (i < 4)
                {
                    BombCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() =>
                        {
                            GameObject go = GameObject.Instantiate(BombCrushEffect_Prototypes[clr]);
                            return go.GetComponent<ParticleEffectBase>();
                        }, container, "BombCrushR" + i));
                }

                if (i < 4)
                {
                    BombBlotEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() =>
                    {
                        GameObject go = GameObject.Instantiate(BombBlotEffect_Prototypes[clr]);
                        return go.GetComponent<ParticleEffectBase>();
                    }, container, "BombBlotR" + i));
                }
            }

            // These single effect pools are named after their kind, like the piece pools above.
            BombAppearEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(BombAppearEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "BombAppear");

            RainbowCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(RainbowCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "RainbowCrush");

            RainbowMixCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(RainbowMixCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "RainbowMixCrush");

            RainbowChipsDefeatEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(RainbowChipsDefeatEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "RainbowChipsDefeat");

            RainbowLightning_Pool = new UnityPool<SmoothLightning>(() =>
                {
                    GameObject go = GameObject.Instantiate(RainbowLightning_Prototype);
                    return go.GetComponent<SmoothLightning>();
                }, container, "RainbowLightning");

            // From here to HammerBoosterCrushEffect_Pool, the pools are created without a name
            // argument.
            LockCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(LockCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            IceCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(IceCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            BlockCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(BlockCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            StoneCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(StoneCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            HoneyCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(HoneyCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            BottleCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(BottleCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            SoilCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(SoilCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            ColorBoxCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(ColorBoxCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            FireworkCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(FireworkCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            FireworkDebrisEffect_Pool = new UnityPool<EffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(FireworkDebrisEffect_Prototype);
                    return go.GetComponent<EffectBase>();
                }, container);

            HammerBoosterEffect_Pool = new UnityPool<EffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(HammerBoosterEffect_Prototype);
                    return go.GetComponent<EffectBase>();
                }, container);

            HammerBoosterCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(HammerBoosterCrushEffect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container);

            // Fly, collect and ground-coin effect pools get names again.
            FlyCoin_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(FlyCoin_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "FlyCoin");

            FlyEnergy_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(FlyEnergy_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "FlyEnergy");

            FlyHoney_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(FlyHoney_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "FlyHoney");

            FlyParticle_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(FlyParticle_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "FlyParticle");

            FlyLadybug_Pool = new UnityPool<EffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(FlyLadybug_Prototype);
                    return go.GetComponent<EffectBase>();
                }, container, "FlyLadybug");
            
            BombCollect_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(BombCollect_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "BombCollect");
            
            GroundCoin_Pool = new UnityPool<ParticleEffectBase>(() =>
                {
                    GameObject go = GameObject.Instantiate(GroundCoin_Prototype);
                    return go.GetComponent<ParticleEffectBase>();
                }, container, "GroundCoin");
        }

        /// <summary>
        /// Requests 10 per berry crush colour, which is 60 across six colours, plus 10, 6, 2, 1, 10
        /// and 15 for the following pools: 104 in all.
        /// </summary>
        protected void Precache()
        {
            // Loops to the list's Count, so it covers however many berry crush pools InitPools
            // built.
            for (int i=0; i<BerryCrushEffect_Pools.Count; i++)
                BerryCrushEffect_Pools[i].Cache(10);
            
            CollectChip_Pool.Cache(10);
            BombAppearEffect_Pool.Cache(6);
            RainbowCrushEffect_Pool.Cache(2);
            RainbowMixCrushEffect_Pool.Cache(1);
            RainbowChipsDefeatEffect_Pool.Cache(10);
            // Lightning gets the largest count among the single pools cached here.
            RainbowLightning_Pool.Cache(15);
        }
    }
}
