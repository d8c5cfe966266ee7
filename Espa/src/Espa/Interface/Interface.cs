/*
 * IEspaConnector is what parsed commands call back into when they respond. ILexersCommand turns
 * one control byte, plus what follows it, into a token number and its text value.
 */
using System;
using Espa.Data;
using Espa.Grammar;
using DRAREREX.Misc;

namespace Espa.Interface
{
    internal interface IEspaConnector
    {
        IEspaCommand QueryStartPool(ENQEspaCommand enqCommand);

        void QueryStopPool();

        void SendEspaCommand(IEspaCommand command);

        IEspaCommand ObtainEspaData(EspaData data);

        event ContainingEventHandler<IEspaCommand> OnData;

        event ContainingEventHandler<Exception> OnError;
    }

    internal interface ILexersCommand
    {
        int Tokens { get; }

        string Value { get; }

        bool Fill(IEspaStream stream);
    }
}
