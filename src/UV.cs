/*
 * A flow-field parameter: u along a track mod (0..1), v across it (0..1, 0.5 on the centre line).
 */
[System.Serializable]
public struct UV
{
    public float u, v;
}
