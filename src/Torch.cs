/*
 * A Destructible that carries a light. On Start it dims its light against the scene's stage light,
 * takes its light, dust and halo colors from a palette texture row chosen by torchColor, and plays
 * a lit or unlit animation. Breaking forces it unlit.
 */
using UnityEngine;

public class Torch: Destructible
{
    public enum TorchColor
    {
        Orange, Green, Purple, Red, Blue
    }
    //lighting related
    public bool useTrigger;
    private Light stageLight;
    private Light torchLight;
    public TorchColor torchColor;
    public bool lightOnStart = true;
    public bool lit = true;
    private Material spriteMaterial;
    private Color darkColor;
    private Color lightColor;

    public bool autoAdjustBrightness = true;

    /// <summary>
    /// Read from the first torch's material and shared by all torches afterward.
    /// </summary>
    private static int paletteCount = -1;

    ParticleSystem dustEmitter;

    private SpriteRenderer outterHalo;
    private SpriteRenderer innerHalo;

    public override void Start()
    {
        base.Start();
        GameObject stageLightObj = GameObject.Find("StageLight");
        if(stageLightObj != null)
        {
            stageLight = stageLightObj.GetComponentInChildren<Light>();
        }

        torchLight = GetComponentInChildren<Light>();


        if(stageLight != null && autoAdjustBrightness)
        {
            // Lerp clamps its factor: stage intensity 0 keeps the light at full, 0.35 scales it by
            // 0.59, and 0.7 or more by 0.18.
            float adjustTorchBrightness = Mathf.Lerp(1, 0.18f, stageLight.intensity / 0.7f);
            torchLight.intensity *= adjustTorchBrightness;
        }

        outterHalo = transform.Find("OutterHalo").GetComponent<SpriteRenderer>();
        innerHalo = outterHalo.transform.Find("InnerHalo").GetComponent<SpriteRenderer>();

        SetColor();
        Toggle(lightOnStart);
    }

    public void SetColor()
    {
        // Uses the TorchSprite child, or WallTorchSprite when the first is absent.
        Transform spriteObj = transform.Find("TorchSprite") ?? transform.Find("WallTorchSprite");
        spriteMaterial = spriteObj.GetComponentInChildren<SpriteRenderer>().material;
        if(paletteCount == -1)
        {
            paletteCount = (int)spriteMaterial.GetFloat("_PaletteCount");
        }
        // The enum value is the palette row: Orange 0 through Blue 4.
        spriteMaterial.SetFloat("_PaletteIndex", (uint)torchColor);
        //dark color
        darkColor = ((Texture2D)spriteMaterial.GetTexture("_Palette")).GetPixel(Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").width * 0.326f), Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").height * (float)torchColor / paletteCount));
        lightColor = ((Texture2D)spriteMaterial.GetTexture("_Palette")).GetPixel(Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").width * 0.4565f), Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").height * (float)torchColor / paletteCount));
        // The light and the dust both use the darker color.
        torchLight.color = darkColor;

        dustEmitter = GetComponentInChildren<ParticleSystem>();
        dustEmitter.startColor = darkColor;

        if (torchColor == TorchColor.Purple)
        {
            innerHalo.color = new Color32((byte)(darkColor.r * 255), (byte)(darkColor.g * 255), (byte)(darkColor.b * 255), 40);
            innerHalo.color = new Color32((byte)(lightColor.r * 255), (byte)(lightColor.g * 255), (byte)(lightColor.b * 255), 40);
        }
    }

    public void Toggle(bool light = true)
    {
        // A destroyed torch always stays unlit.
        if (destroyed) light = false;

        if (light)
        {
            // A random start point in the Lit animation keeps torches from flickering in step.
            anim.Play("Lit", -1, Random.value);
            lit = true;
            return;
        }

        anim.Play("Unlit");
        lit = false;
    }

    public override void Break()
    {
        base.Break();
        Toggle(false);
        if (!lit) return;

        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(3, transform.position + Vector3.up * 2);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(2, transform.position + Vector3.up * 2.5f);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(12, transform.position + Vector3.up * 1.75f);
    }
}
