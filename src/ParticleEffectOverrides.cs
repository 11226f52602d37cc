/*
 * Supplies a fixed set of shared ParticleSystemOverride objects, each built with exactly one field
 * set: simulation space, start color, start lifetime, box thickness, start rotation, local scale,
 * sorting layer, start speed, radius or start size. Every property creates its object on first
 * read, keeps it in a private static field and returns that same object on each later read. The
 * static allOverrides array is filled by reading every property once during static initialization,
 * so it holds the very objects the properties hand out. IsStaticOverride scans that array so
 * callers can tell one of these shared objects from one they built themselves.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Holds only static members. The objects it returns are shared by every caller, and their fields
/// are settable, so a caller that changes a field on one changes it for every other user of that
/// property.
/// </summary>
public class ParticleEffectOverrides
{

    // Note: Some made static to reduce garbage collection
    private static ParticleSystemOverride _localSpaceOverride;
    /// <summary>
    /// Gives back one shared object that sets simulationSpace to Local. Repeated reads return the
    /// same reference, so LocalSpaceOverride == LocalSpaceOverride is true and no second object is
    /// allocated.
    /// </summary>
    public static ParticleSystemOverride LocalSpaceOverride
    {
        get
        {
            // Null means "not yet built"; after the first read the field is set and the getter
            // just returns it. Every property below follows this same check, create, return
            // pattern.
            if(null == _localSpaceOverride)
            {
                // Only simulationSpace is given in the initializer; every other field keeps
                // whatever the ParticleSystemOverride constructor leaves it at.
                _localSpaceOverride = new ParticleSystemOverride()
                {
                    simulationSpace = ParticleSystemSimulationSpace.Local
                };
            }
            // Returns the cached reference, the same one stored in allOverrides, which is what
            // lets IsStaticOverride recognise it.
            return _localSpaceOverride;
        }
    }

    /// <summary>
    /// Backing field for the World counterpart. It is a separate object from the local-space one,
    /// so each has its own entry in allOverrides.
    /// </summary>
    private static ParticleSystemOverride _worldSpaceOverride;
    /// <summary>
    /// Shared object that sets simulationSpace to World, built and cached as for
    /// LocalSpaceOverride.
    /// </summary>
    public static ParticleSystemOverride WorldSpaceOverride
    {
        get
        {
            if(null == _worldSpaceOverride)
            {
                _worldSpaceOverride = new ParticleSystemOverride()
                {
                    simulationSpace = ParticleSystemSimulationSpace.World
                };
            }
            return _worldSpaceOverride;
        }
    }

    /// <summary>
    /// Black at a quarter of full opacity: Color(0, 0, 0, 0.25f) uses Unity's 0 to 1 channel range,
    /// so 0.25f is 25 percent alpha.
    /// </summary>
    private static ParticleSystemOverride _startColorBlackAlpha0p25;
    /// <summary>
    /// The only start color here with black RGB; the seven start colors after it all use white.
    /// </summary>
    public static ParticleSystemOverride StartColorBlackAlpha0p25
    {
        get
        {
            if(null == _startColorBlackAlpha0p25)
            {
                _startColorBlackAlpha0p25 = new ParticleSystemOverride()
                {
                    startColor = new Color(0, 0, 0, 0.25f)
                };
            }
            return _startColorBlackAlpha0p25;
        }
    }

    /// <summary>
    /// White start colors follow. Each has RGB at 1, and the seven differ only in alpha, which the
    /// property name spells with p as the decimal point, e.g. Alpha0p5 holds 0.5f.
    /// </summary>
    private static ParticleSystemOverride _startColorAlpha0p5;
    public static ParticleSystemOverride StartColorAlpha0p5
    {
        get
        {
            if(null == _startColorAlpha0p5)
            {
                _startColorAlpha0p5 = new ParticleSystemOverride()
                {
                    startColor = new Color(1, 1, 1, 0.5f)
                };
            }
            return _startColorAlpha0p5;
        }
    }

    private static ParticleSystemOverride _startColorAlpha0p25;
    public static ParticleSystemOverride StartColorAlpha0p25
    {
        get
        {
            if(null == _startColorAlpha0p25)
            {
                _startColorAlpha0p25 = new ParticleSystemOverride()
                {
                    startColor = new Color(1, 1, 1, 0.25f)
                };
            }
            return _startColorAlpha0p25;
        }
    }

    private static ParticleSystemOverride _startColorAlpha0p15;
    public static ParticleSystemOverride StartColorAlpha0p15
    {
        get
        {
            if(null == _startColorAlpha0p15)
            {
                _startColorAlpha0p15 = new ParticleSystemOverride()
                {
                    startColor = new Color(1, 1, 1, 0.15f)
                };
            }
            return _startColorAlpha0p15;
        }
    }

    private static ParticleSystemOverride _startColorAlpha0p1;
    public static ParticleSystemOverride StartColorAlpha0p1
    {
        get
        {
            if(null == _startColorAlpha0p1)
            {
                _startColorAlpha0p1 = new ParticleSystemOverride()
                {
                    startColor = new Color(1, 1, 1, 0.1f)
                };
            }
            return _startColorAlpha0p1;
        }
    }

    /// <summary>
    /// Alpha is the literal 0.33f. With StartColorAlpha0p66 holding 0.66f, the two add up to 0.99f,
    /// not 1.
    /// </summary>
    private static ParticleSystemOverride _startColorAlpha0p33;
    public static ParticleSystemOverride StartColorAlpha0p33
    {
        get
        {
            if(null == _startColorAlpha0p33)
            {
                _startColorAlpha0p33 = new ParticleSystemOverride()
                {
                    startColor = new Color(1, 1, 1, 0.33f)
                };
            }
            return _startColorAlpha0p33;
        }
    }

    private static ParticleSystemOverride _startColorAlpha0p66;
    public static ParticleSystemOverride StartColorAlpha0p66
    {
        get
        {
            if(null == _startColorAlpha0p66)
            {
                _startColorAlpha0p66 = new ParticleSystemOverride()
                {
                    startColor = new Color(1, 1, 1, 0.66f)
                };
            }
            return _startColorAlpha0p66;
        }
    }

    /// <summary>
    /// Highest alpha of the white set at 0.75f; the lowest is StartColorAlpha0p1 at 0.1f.
    /// </summary>
    private static ParticleSystemOverride _startColorAlpha0p75;
    public static ParticleSystemOverride StartColorAlpha0p75
    {
        get
        {
            if(null == _startColorAlpha0p75)
            {
                _startColorAlpha0p75 = new ParticleSystemOverride()
                {
                    startColor = new Color(1, 1, 1, 0.75f)
                };
            }
            return _startColorAlpha0p75;
        }
    }


    /// <summary>
    /// Start lifetime overrides begin here. The names use p for the decimal point, so
    /// StartLifeTime0p75 holds 0.75f, while the whole values 1f and 2f are spelled One and Two.
    /// </summary>
    private static ParticleSystemOverride _startLifeTime0p75;
    public static ParticleSystemOverride StartLifeTime0p75
    {
        get
        {
            if(null == _startLifeTime0p75)
            {
                _startLifeTime0p75 = new ParticleSystemOverride()
                {
                    startLifetime = 0.75f
                };
            }
            return _startLifeTime0p75;
        }
    }

    /// <summary>
    /// Holds startLifetime 1f; the property name says One rather than 1.
    /// </summary>
    private static ParticleSystemOverride _startLifeTimeOne;
    public static ParticleSystemOverride StartLifeTimeOne
    {
        get
        {
            if(null == _startLifeTimeOne)
            {
                _startLifeTimeOne = new ParticleSystemOverride()
                {
                    startLifetime = 1f
                };
            }
            return _startLifeTimeOne;
        }
    }

    /// <summary>
    /// Longest lifetime in the set, at 2f.
    /// </summary>
    private static ParticleSystemOverride _startLifeTimeTwo;
    public static ParticleSystemOverride StartLifeTimeTwo
    {
        get
        {
            if(null == _startLifeTimeTwo)
            {
                _startLifeTimeTwo = new ParticleSystemOverride()
                {
                    startLifetime = 2f
                };
            }
            return _startLifeTimeTwo;
        }
    }

    /// <summary>
    /// The lifetime properties are not declared in numeric order; allOverrides lists them in this
    /// same declaration order, and order does not affect IsStaticOverride's answer.
    /// </summary>
    private static ParticleSystemOverride _startLifeTime0p5;
    public static ParticleSystemOverride StartLifeTime0p5
    {
        get
        {
            if(null == _startLifeTime0p5)
            {
                _startLifeTime0p5 = new ParticleSystemOverride()
                {
                    startLifetime = 0.5f
                };
            }
            return _startLifeTime0p5;
        }
    }

    private static ParticleSystemOverride _startLifeTime0p33;
    public static ParticleSystemOverride StartLifeTime0p33
    {
        get
        {
            if(null == _startLifeTime0p33)
            {
                _startLifeTime0p33 = new ParticleSystemOverride()
                {
                    startLifetime = 0.33f
                };
            }
            return _startLifeTime0p33;
        }
    }

    private static ParticleSystemOverride _startLifeTime0p4;
    public static ParticleSystemOverride StartLifeTime0p4
    {
        get
        {
            if(null == _startLifeTime0p4)
            {
                _startLifeTime0p4 = new ParticleSystemOverride()
                {
                    startLifetime = 0.4f
                };
            }
            return _startLifeTime0p4;
        }
    }

    private static ParticleSystemOverride _startLifeTime0p25;
    public static ParticleSystemOverride StartLifeTime0p25
    {
        get
        {
            if(null == _startLifeTime0p25)
            {
                _startLifeTime0p25 = new ParticleSystemOverride()
                {
                    startLifetime = 0.25f
                };
            }
            return _startLifeTime0p25;
        }
    }

    private static ParticleSystemOverride _startLifeTime0p2;
    public static ParticleSystemOverride StartLifeTime0p2
    {
        get
        {
            if(null == _startLifeTime0p2)
            {
                _startLifeTime0p2 = new ParticleSystemOverride()
                {
                    startLifetime = 0.2f
                };
            }
            return _startLifeTime0p2;
        }
    }

    private static ParticleSystemOverride _startLifeTime0p15;
    public static ParticleSystemOverride StartLifeTime0p15
    {
        get
        {
            if(null == _startLifeTime0p15)
            {
                _startLifeTime0p15 = new ParticleSystemOverride()
                {
                    startLifetime = 0.15f
                };
            }
            return _startLifeTime0p15;
        }
    }

    /// <summary>
    /// 0.12f sits between StartLifeTime0p15 and StartLifeTime0p1, the shortest lifetime at 0.1f.
    /// </summary>
    private static ParticleSystemOverride _startLifeTime0p12;
    public static ParticleSystemOverride StartLifeTime0p12
    {
        get
        {
            if(null == _startLifeTime0p12)
            {
                _startLifeTime0p12 = new ParticleSystemOverride()
                {
                    startLifetime = 0.12f
                };
            }
            return _startLifeTime0p12;
        }
    }

    private static ParticleSystemOverride _startLifeTime0p1;
    public static ParticleSystemOverride StartLifeTime0p1
    {
        get
        {
            if(null == _startLifeTime0p1)
            {
                _startLifeTime0p1 = new ParticleSystemOverride()
                {
                    startLifetime = 0.1f
                };
            }
            return _startLifeTime0p1;
        }
    }

    /// <summary>
    /// Vector3.zero sets boxThickness to 0 on all three axes, x, y and z.
    /// </summary>
    private static ParticleSystemOverride _boxThicknessZero;
    public static ParticleSystemOverride BoxThicknessZero
    {
        get
        {
            if(null == _boxThicknessZero)
            {
                _boxThicknessZero = new ParticleSystemOverride()
                {
                    boxThickness = Vector3.zero
                };
            }
            return _boxThicknessZero;
        }
    }

    /// <summary>
    /// startRotation is set to the literal 180 with no conversion here, so whatever unit the field
    /// is read in applies to 180 as given.
    /// </summary>
    private static ParticleSystemOverride _startRotation180;
    public static ParticleSystemOverride StartRotation180
    {
        get
        {
            if(null == _startRotation180)
            {
                _startRotation180 = new ParticleSystemOverride()
                {
                    startRotation = 180
                };
            }
            return _startRotation180;
        }
    }

    /// <summary>
    /// A localScale of (-1, 1, 1) negates only x, mirroring across the y-z plane; y and z keep a
    /// scale of 1.
    /// </summary>
    private static ParticleSystemOverride _flipX;
    public static ParticleSystemOverride FlipX
    {
        get
        {
            if(null == _flipX)
            {
                _flipX = new ParticleSystemOverride()
                {
                    localScale = new Vector3(-1, 1, 1)
                };
            }
            return _flipX;
        }
    }

    /// <summary>
    /// The five sorting layer overrides carry the layer as a plain string. A string matches a
    /// sorting layer only when it equals that layer's name as defined in the project, character for
    /// character.
    /// </summary>
    private static ParticleSystemOverride _layerTargetLineAir;
    public static ParticleSystemOverride LayerTargetLineAir
    {
        get
        {
            if(null == _layerTargetLineAir)
            {
                _layerTargetLineAir = new ParticleSystemOverride()
                {
                    sortingLayer = "TargetLineAir"
                };
            }
            return _layerTargetLineAir;
        }
    }

    /// <summary>
    /// Sorting layer "Shadow", cached in the same way as the other layer overrides.
    /// </summary>
    private static ParticleSystemOverride _layerShadow;
    public static ParticleSystemOverride LayerShadow
    {
        get
        {
            if(null == _layerShadow)
            {
                _layerShadow = new ParticleSystemOverride()
                {
                    sortingLayer = "Shadow"
                };
            }
            return _layerShadow;
        }
    }

    /// <summary>
    /// Sorting layer "Trail".
    /// </summary>
    private static ParticleSystemOverride _layerTrail;
    public static ParticleSystemOverride LayerTrail
    {
        get
        {
            if(null == _layerTrail)
            {
                _layerTrail = new ParticleSystemOverride()
                {
                    sortingLayer = "Trail"
                };
            }
            return _layerTrail;
        }
    }

    /// <summary>
    /// Sorting layer "Effect".
    /// </summary>
    private static ParticleSystemOverride _layerEffect;
    public static ParticleSystemOverride LayerEffect
    {
        get
        {
            if(null == _layerEffect)
            {
                _layerEffect = new ParticleSystemOverride()
                {
                    sortingLayer = "Effect"
                };
            }
            return _layerEffect;
        }
    }

    /// <summary>
    /// Sorting layer "OverlayDoodad", the last of the five layer overrides.
    /// </summary>
    private static ParticleSystemOverride _layerOverlayDoodad;
    public static ParticleSystemOverride LayerOverlayDoodad
    {
        get
        {
            if(null == _layerOverlayDoodad)
            {
                _layerOverlayDoodad = new ParticleSystemOverride()
                {
                    sortingLayer = "OverlayDoodad"
                };
            }
            return _layerOverlayDoodad;
        }
    }

    /// <summary>
    /// Start speed overrides follow. The names use p for the decimal point, so StartSpeed0p75 holds
    /// 0.75f and StartSpeed1p5 holds 1.5f.
    /// </summary>
    private static ParticleSystemOverride _startSpeed0p75;
    public static ParticleSystemOverride StartSpeed0p75
    {
        get
        {
            if(null == _startSpeed0p75)
            {
                _startSpeed0p75 = new ParticleSystemOverride()
                {
                    startSpeed = 0.75f
                };
            }
            return _startSpeed0p75;
        }
    }

    private static ParticleSystemOverride _startSpeed1;
    public static ParticleSystemOverride StartSpeed1
    {
        get
        {
            if(null == _startSpeed1)
            {
                _startSpeed1 = new ParticleSystemOverride()
                {
                    startSpeed = 1f
                };
            }
            return _startSpeed1;
        }
    }

    private static ParticleSystemOverride _startSpeed1p5;
    public static ParticleSystemOverride StartSpeed1p5
    {
        get
        {
            if(null == _startSpeed1p5)
            {
                _startSpeed1p5 = new ParticleSystemOverride()
                {
                    startSpeed = 1.5f
                };
            }
            return _startSpeed1p5;
        }
    }

    /// <summary>
    /// StartSpeed5 and StartSpeed10 hold 5f and 10f, the two fastest values in the set.
    /// </summary>
    private static ParticleSystemOverride _startSpeed5;
    public static ParticleSystemOverride StartSpeed5
    {
        get
        {
            if(null == _startSpeed5)
            {
                _startSpeed5 = new ParticleSystemOverride()
                {
                    startSpeed = 5f
                };
            }
            return _startSpeed5;
        }
    }

    private static ParticleSystemOverride _startSpeed10;
    public static ParticleSystemOverride StartSpeed10
    {
        get
        {
            if(null == _startSpeed10)
            {
                _startSpeed10 = new ParticleSystemOverride()
                {
                    startSpeed = 10f
                };
            }
            return _startSpeed10;
        }
    }

    /// <summary>
    /// Radius overrides follow, nine in all, ranging from 0.001f up to 2.5f.
    /// </summary>
    private static ParticleSystemOverride _radiusZero;
    public static ParticleSystemOverride RadiusZero
    {
        get
        {
            if(null == _radiusZero)
            {
                // 0.001f instead of zero because zero cannot be set for
                // ParticleSystem.RadiusModule
                _radiusZero = new ParticleSystemOverride()
                {
                    radius = 0.001f
                };
            }
            // Code that reads radius from this object and tests it against 0 sees 0.001f, so an
            // equality check with zero is false.
            return _radiusZero;
        }
    }

    /// <summary>
    /// Holds 0.1f, the smallest radius after the 0.001f of RadiusZero.
    /// </summary>
    private static ParticleSystemOverride _radius0p1;
    public static ParticleSystemOverride Radius0p1
    {
        get
        {
            if(null == _radius0p1)
            {
                _radius0p1 = new ParticleSystemOverride()
                {
                    radius = 0.1f
                };
            }
            return _radius0p1;
        }
    }

    private static ParticleSystemOverride _radius0p25;
    public static ParticleSystemOverride Radius0p25
    {
        get
        {
            if(null == _radius0p25)
            {
                _radius0p25 = new ParticleSystemOverride()
                {
                    radius = 0.25f
                };
            }
            return _radius0p25;
        }
    }

    private static ParticleSystemOverride _radius0p5;
    public static ParticleSystemOverride Radius0p5
    {
        get
        {
            if(null == _radius0p5)
            {
                _radius0p5 = new ParticleSystemOverride()
                {
                    radius = 0.5f
                };
            }
            return _radius0p5;
        }
    }

    private static ParticleSystemOverride _radius0p75;
    public static ParticleSystemOverride Radius0p75
    {
        get
        {
            if(null == _radius0p75)
            {
                _radius0p75 = new ParticleSystemOverride()
                {
                    radius = 0.75f
                };
            }
            return _radius0p75;
        }
    }

    /// <summary>
    /// Whole radius values are spelled out in the names: RadiusOne holds 1f and RadiusTwo holds 2f.
    /// </summary>
    private static ParticleSystemOverride _radiusOne;
    public static ParticleSystemOverride RadiusOne
    {
        get
        {
            if(null == _radiusOne)
            {
                _radiusOne = new ParticleSystemOverride()
                {
                    radius = 1f
                };
            }
            return _radiusOne;
        }
    }

    private static ParticleSystemOverride _radius1p5;
    public static ParticleSystemOverride Radius1p5
    {
        get
        {
            if(null == _radius1p5)
            {
                _radius1p5 = new ParticleSystemOverride()
                {
                    radius = 1.5f
                };
            }
            return _radius1p5;
        }
    }

    private static ParticleSystemOverride _radiusTwo;
    public static ParticleSystemOverride RadiusTwo
    {
        get
        {
            if(null == _radiusTwo)
            {
                _radiusTwo = new ParticleSystemOverride()
                {
                    radius = 2f
                };
            }
            return _radiusTwo;
        }
    }

    /// <summary>
    /// Largest radius in the set at 2.5f.
    /// </summary>
    private static ParticleSystemOverride _radius2p5;
    public static ParticleSystemOverride Radius2p5
    {
        get
        {
            if(null == _radius2p5)
            {
                _radius2p5 = new ParticleSystemOverride()
                {
                    radius = 2.5f
                };
            }
            return _radius2p5;
        }
    }

    /// <summary>
    /// Start size overrides follow, eight in all, from 1f up to 10f. allOverrides lists them in a
    /// different order from their declarations, which makes no difference to the lookup.
    /// </summary>
    private static ParticleSystemOverride _startSize2p5;
    public static ParticleSystemOverride StartSize2p5
    {
        get
        {
            if(null == _startSize2p5)
            {
                _startSize2p5 = new ParticleSystemOverride()
                {
                    startSize = 2.5f
                };
            }
            return _startSize2p5;
        }
    }

    private static ParticleSystemOverride _startSize3;
    public static ParticleSystemOverride StartSize3
    {
        get
        {
            if(null == _startSize3)
            {
                _startSize3 = new ParticleSystemOverride()
                {
                    startSize = 3f
                };
            }
            return _startSize3;
        }
    }

    private static ParticleSystemOverride _startSize1p5;
    public static ParticleSystemOverride StartSize1p5
    {
        get
        {
            if(null == _startSize1p5)
            {
                _startSize1p5 = new ParticleSystemOverride()
                {
                    startSize = 1.5f
                };
            }
            return _startSize1p5;
        }
    }

    /// <summary>
    /// Holds startSize 1f, the smallest size in the set.
    /// </summary>
    private static ParticleSystemOverride _startSize1;
    public static ParticleSystemOverride StartSize1
    {
        get
        {
            if(null == _startSize1)
            {
                _startSize1 = new ParticleSystemOverride()
                {
                    startSize = 1f
                };
            }
            return _startSize1;
        }
    }

    private static ParticleSystemOverride _startSize2;
    public static ParticleSystemOverride StartSize2
    {
        get
        {
            if(null == _startSize2)
            {
                _startSize2 = new ParticleSystemOverride()
                {
                    startSize = 2f
                };
            }
            return _startSize2;
        }
    }
    private static ParticleSystemOverride _startSize6;
    public static ParticleSystemOverride StartSize6
    {
        get
        {
            if(null == _startSize6)
            {
                _startSize6 = new ParticleSystemOverride()
                {
                    startSize = 6f
                };
            }
            return _startSize6;
        }
    }

    private static ParticleSystemOverride _startSize8;
    public static ParticleSystemOverride StartSize8
    {
        get
        {
            if(null == _startSize8)
            {
                _startSize8 = new ParticleSystemOverride()
                {
                    startSize = 8f
                };
            }
            return _startSize8;
        }
    }
    /// <summary>
    /// Largest start size at 10f.
    /// </summary>
    private static ParticleSystemOverride _startSize10;
    public static ParticleSystemOverride StartSize10
    {
        get
        {
            if(null == _startSize10)
            {
                _startSize10 = new ParticleSystemOverride()
                {
                    startSize = 10f
                };
            }
            return _startSize10;
        }
    }

    /// <summary>
    /// Filled by a static initializer that reads each of the 51 properties once, creating all the
    /// shared objects at class initialization. A new property must be added here too, or
    /// IsStaticOverride returns false for its object. A backing field given its own initializer and
    /// declared after this array would be overwritten by that initializer after the getter had
    /// already stored an object here, leaving the array and the property holding different objects.
    /// </summary>
    private static ParticleSystemOverride[] allOverrides = new ParticleSystemOverride[]
    {
        LocalSpaceOverride,
        WorldSpaceOverride,
        StartColorBlackAlpha0p25,
        StartColorAlpha0p5,
        StartColorAlpha0p25,
        StartColorAlpha0p15,
        StartColorAlpha0p1,
        StartColorAlpha0p33,
        StartColorAlpha0p66,
        StartColorAlpha0p75,
        StartLifeTime0p75,
        StartLifeTimeOne,
        StartLifeTimeTwo,
        StartLifeTime0p5,
        StartLifeTime0p33,
        StartLifeTime0p4,
        StartLifeTime0p25,
        StartLifeTime0p2,
        StartLifeTime0p15,
        StartLifeTime0p12,
        StartLifeTime0p1,
        BoxThicknessZero,
        StartRotation180,
        FlipX,
        LayerTargetLineAir,
        LayerShadow,
        LayerTrail,
        LayerEffect,
        LayerOverlayDoodad,
        StartSpeed0p75,
        StartSpeed1,
        StartSpeed1p5,
        StartSpeed5,
        StartSpeed10,
        RadiusZero,
        Radius0p1,
        Radius0p25,
        Radius0p5,
        Radius0p75,
        RadiusOne,
        Radius1p5,
        RadiusTwo,
        Radius2p5,
        StartSize6,
        StartSize2,
        StartSize2p5,
        StartSize3,
        StartSize1p5,
        StartSize1,
        StartSize8,
        StartSize10
    };

    /// <summary>
    /// Scans allOverrides for an entry equal to pSysOverride under ==. A null argument returns
    /// false, since every entry is a non-null object created by a getter. An object built elsewhere
    /// with the same values, such as new ParticleSystemOverride { startSpeed = 1f }, matches
    /// StartSpeed1 only if == on ParticleSystemOverride compares values rather than references.
    /// </summary>
    public static bool IsStaticOverride(ParticleSystemOverride pSysOverride)
    {
        // Linear scan, at most 51 comparisons, with no allocation per call.
        for(int i = 0; i < allOverrides.Length; ++i)
        {
            if(pSysOverride == allOverrides[i])
            {
                // Returns at the first match; since each property adds its own object once, no two
                // entries are the same reference.
                return true;
            }
        }
        // Reached only when none of the 51 entries matched, including for null input.
        return false;
    }
}
