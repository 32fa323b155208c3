/*
 * Keeps 32 flags or small unsigned fields in one int: SetBit and GetBit touch single bits, while
 * Pack and Unpack store a value in bits startIndex through endIndex.
 */
using UnityEngine;

public struct BitMask32
{
    public int mask;
    public BitMask32(int mask)
    {
        this.mask = mask;
    }

    public static BitMask32 Empty {
        get {
            return new BitMask32(0);
        }
    }

    public bool IsEmpty {
        get {
            return mask == 0;
        }
    }

    public void Clear()
    {
        mask = 0;
    }

    public void SetBit(int index, bool flag)
    {
        if (flag)
        {
            mask |= (1 << (index & 31));
        }
        else
        {
            mask &= ~(1 << (index & 31));
        }
    }

    public bool GetBit(int index)
    {
        return (mask & (1 << index)) != 0;
    }

    /// <summary>
    /// 这里只打包整数部分，且此整数必须为无符号整数（即n必须大于0）
    /// </summary>
    public void Pack(int startIndex, int endIndex, int n)
    {
        // range gets gap low bits set, so Pack(4, 6, 5) gives range 0b111, keeps 5, clears the
        // field's bits and ORs 0x50 into mask.
        int gap = endIndex - startIndex + 1;
        int range = 0;
        for(int i = 0 ; i < gap ; i++)
        {
            range |= (1 << (i & 31));
        }
        n &= range;
        mask = (mask & ~(range << (startIndex & 31))) | (n << (startIndex & 31));
    }


    public int Unpack (int startIndex, int endIndex)
    {
        int gap = endIndex - startIndex + 1;
        int range = 0;
        for(int i = 0 ; i < gap ; i++)
        {
            range |= (1 << (i & 31));
        }
        // Masking with range drops bits above the field, including sign bits that >> copies in
        // when bit 31 is set.
        return (mask >> startIndex) & range;
    }
}
