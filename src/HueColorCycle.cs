using GalvoNor;
using UnityEngine;

public class HueColorCycle : ExtendedMonoBehaviour
{
    private Material m_Material;
    [SerializeField] private float m_CycleRate = 1f;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        // .material makes a per-renderer copy, so only this object cycles its colour.
        m_Material = GetComponent<Renderer>().material;
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        Color c = m_Material.color;
        float h, s, v;
        Color.RGBToHSV(c, out h, out s, out v);

        // m_CycleRate is measured in full hue turns per second. For example, 0.5 takes 2 seconds
        // per cycle.
        h += m_CycleRate* Time.deltaTime;
        // Wraps the hue into [0,1). A rate above 1 per frame is not handled.
        if (h >= 1f)
            h -= 1;

        m_Material.color = Color.HSVToRGB(h, s, v);
    }
}
