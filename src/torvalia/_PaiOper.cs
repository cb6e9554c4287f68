namespace torvalia
{
    /// <summary>
    /// A table operation. The messages carry it as one byte (4_21, G_Qipai, G_Oper, the records),
    /// so the values are fixed here; 0 is no operation.
    /// </summary>
    public enum _PaiOper : byte
    {
        CHUPAI = 1,     //出牌
        CHI_L = 2,      //吃 (the tile is the left of the run)
        CHI_M = 3,      //吃 (the middle)
        CHI_R = 4,      //吃 (the right)
        PENG = 5,       //碰
        MGANG = 6,      //明杠 on a discard
        BGANG = 7,      //补杠 on one's own peng
        AGANG = 8,      //暗杠
        PIZIG = 9,      //皮子杠
        LAIZIG = 10,    //癞子杠
        BUHUA = 11,     //补花
        TING = 12,      //听 (the ting discard)
        HU = 13,        //胡
        KOU = 14,       //自摸 (the win effect on one's own draw)
        ZHAHU = 15,     //诈胡
        GUO = 16,       //过
        CTING = 17,     //摸牌后待出牌
        DAPAI_FIR = 18, //庄家首次出牌 (no draw)
        FAPAI_2 = 19,   //起牌
        FANLAIZI = 20,  //翻癞子
        SUANFEN = 21,   //算分
    }

    /// <summary>
    /// The colour a tile is shown in (_PaiArr.ChangeColor).
    /// </summary>
    public enum MjColor
    {
        active,     //highlighted for an operation
        select,     //same value as the selected tile
        unclick,    //locked, cannot be clicked
    }

    /// <summary>
    /// The tile's animation clips (Majiang.PlayAni).
    /// </summary>
    public enum MjAni
    {
        mjStandAni,
        mjStandAni1,
        mjStandBigAni,
        mjMoveBeg,
        mjMoveEnd,
        mjDaopai,
    }

    /// <summary>
    /// The result effects (_EffectHelper.ShowEffect).
    /// </summary>
    public enum EffectNameIndex
    {
        Huang,  //荒庄, no winner
        liu,    //流局
    }

    /// <summary>
    /// A tile event: way 0 click, 1 mouse in, 2 mouse out, 3 touch end.
    /// </summary>
    public delegate void MjClick(Majiang val, int way);
}
