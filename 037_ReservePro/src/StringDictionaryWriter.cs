/*
 * Writes key-value pairs into a dictionary supplied at construction. op_FunctionCall assigns
 * through the indexer, so an existing key is overwritten instead of throwing.
 */
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

class StringDictionaryWriter
{
    private Dictionary<Int32, String> m_dict;

    public StringDictionaryWriter(Dictionary<Int32, String> dict)
    {
        m_dict = dict;
    }

    [SpecialName]
    public void op_FunctionCall(Int32 first, String second)
    {
        m_dict[first] = second;
    }
}
