/*
 * Kinds of block item; Unknown, first, is the zero default.
 */
using UnityEngine;

public enum BlockItemType
{
    Unknown,
    Text,
    Select,
    Wait
}
