/*
 * Keeps one touch that began this frame: OnTouched records it, JustTouched returns it or null, and
 * EndFrame clears it so the next frame does not read it again.
 */
using UnityEngine;

public class TouchInputData
{
    public TouchInputData(Touch touch)
    {
        m_touch = touch;
    }

    public Touch m_touch;
}

public class TouchInput
{
    protected TouchInputData m_touchData;

    public void EndFrame()
    {
        m_touchData = null;
    }
    public TouchInputData JustTouched()
    {
        return m_touchData;
    }

    public void OnTouched()
    {
        // When several touches begin in the same frame, each later one in Input.touches overwrites
        // the one before, so only the last is kept.
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                m_touchData = new TouchInputData(touch);
            }
        }
    }
}
