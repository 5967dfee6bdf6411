/*
 * Defines the line break classes and the break actions used in line breaking; the class names
 * follow the Unicode line break property values.
 */
using UnityEngine;
using ArabicSupport;

namespace LineBreak
{
    public enum LineBreakClass
    {
        /// <summary>
        /// Undefined is zero, so a default value means no class is assigned; the others count up
        /// from one.
        /// </summary>
        LBP_Undefined = 0,
        LBP_OP,
        LBP_CL,
        LBP_CP,
        LBP_QU,
        LBP_GL,
        LBP_NS,
        LBP_EX,
        LBP_SY,
        LBP_IS,
        LBP_PR,
        LBP_PO,
        LBP_NU,
        LBP_AL,
        LBP_ID,
        LBP_IN,
        LBP_HY,
        LBP_BA,
        LBP_BB,
        LBP_B2,
        LBP_ZW,
        LBP_CM,
        LBP_WJ,
        LBP_H2,
        LBP_H3,
        LBP_JL,
        LBP_JV,
        LBP_JT,
        LBP_AI,
        LBP_BK,
        LBP_CB,
        LBP_CR,
        LBP_LF,
        LBP_NL,
        LBP_SA,
        LBP_SG,
        LBP_SP,
        LBP_XX
    };

    enum BreakAction
    {
        /// <summary>
        /// Starts at zero, so the five actions take the values 0 to 4.
        /// </summary>
        DIR_BRK = 0,
        IND_BRK,
        CMI_BRK,
        CMP_BRK,
        PRH_BRK
    };
}
