using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using RefitInternalGenerated;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "3.5.0.2")]
[System.CLSCompliant(false)]
public class ReserveProParser : Parser
{
	internal static readonly string[] tokenNames = new string[] {
		"<invalid>", "<EOR>", "<DOWN>", "<UP>", "ESC_SEQ", "EXPONENT", "FLOAT", "HEX_DIGIT", "ID", "INT", "OCTAL_ESC", "STRING", "UNICODE_ESC", "'('", "')'", "'*'", "'+'", "','", "'-'", "'/'", "'\\u00b1%'", "'^'"
	};
	public const int EOF=-1;
	public const int ESC_SEQ=4;
	public const int EXPONENT=5;
	public const int FLOAT=6;
	public const int HEX_DIGIT=7;
	public const int ID=8;
	public const int INT=9;
	public const int OCTAL_ESC=10;
	public const int STRING=11;
	public const int UNICODE_ESC=12;
	public const int T__13=13;
	public const int T__14=14;
	public const int T__15=15;
	public const int T__16=16;
	public const int T__17=17;
	public const int T__18=18;
	public const int T__19=19;
	public const int T__20=20;
	public const int T__21=21;

	private ITreeAdaptor adaptor;

	public ReserveProParser(ITokenStream input)
		: this(input, new RecognizerSharedState())
	{
	}
	public ReserveProParser(ITokenStream input, RecognizerSharedState state)
		: base(input, state)
	{
TreeAdaptor = new CommonTreeAdaptor();
	}
		
	public ITreeAdaptor TreeAdaptor
	{
		get { return this.adaptor; }
		set { this.adaptor = value; }
	}
    public override String[] TokenNames {
		get { return tokenNames; }
    }

    public override String GrammarFileName {
		get { return "ReservePro.g"; }
    }


    // $ANTLR start "number"
    // ReservePro.g:65:1: number : ( INT | FLOAT ) ;
    [GrammarRule("number")]
    private AstParserRuleReturnScope<object, IToken> number()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken set10 = null;


    try 
    {
    	// ReservePro.g:65:8: ( ( INT | FLOAT ) )
    	// ReservePro.g:65:10: ( INT | FLOAT )
    	{
    		root_0 = (object)adaptor.Nil();

    		set10 = (IToken)input.LT(1);
    		if ( input.LA(1) == FLOAT || input.LA(1) == INT ) 
    		{
    		    input.Consume();
    		    adaptor.AddChild(root_0, adaptor.Create(set10));
    		    state.errorRecovery = false;
    		}
    		else 
    		{
    		    MismatchedSetException mse = new MismatchedSetException(null,input);
    		    throw mse;
    		}


    	}

    	retval.Stop = input.LT(-1);

    		retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

    }

    	catch (RecognitionException e) 
    	{
    		ReportError(e);
    		Recover(input,e);
    		retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), e);

    	} 
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "number"

    // $ANTLR start "formula"
    // ReservePro.g:68:1: formula : expr EOF ;
    [GrammarRule("formula")]
    public AstParserRuleReturnScope<object, IToken> formula()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken EOF12 = null;
        AstParserRuleReturnScope<object, IToken> expr11 = default(AstParserRuleReturnScope<object, IToken>);

        object EOF12_tree=default(object);

        try 
    	{
    		// ReservePro.g:68:9: ( expr EOF )
    		// ReservePro.g:68:11: expr EOF
    		{
    			root_0 = (object)adaptor.Nil();

    			PushFollow(Follow._expr_in_formula429);
    			expr11 = expr();
    			PopFollow();

    			adaptor.AddChild(root_0, expr11.Tree);
    			EOF12=(IToken)Match(input,EOF,Follow._EOF_in_formula431); 
    			EOF12_tree = (object)adaptor.Create(EOF12);
    			adaptor.AddChild(root_0, EOF12_tree);

    			retval.Stop = input.LT(-1);

    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}

    	}

    	catch (RecognitionException e) 
    	{
    		ReportError(e);
    		Recover(input,e);
    		retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), e);

    	} 
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "formula"


    // $ANTLR start "expr"
    // ReservePro.g:71:1: expr : addExpr ( ( '+' | '-' ) addExpr )* ;
    [GrammarRule("expr")]
    private AstParserRuleReturnScope<object, IToken> expr()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken set14 = null;
        AstParserRuleReturnScope<object, IToken> addExpr13 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> addExpr15 = default(AstParserRuleReturnScope<object, IToken>);

        try 
    	{
    		// ReservePro.g:71:6: ( addExpr ( ( '+' | '-' ) addExpr )* )
    		// ReservePro.g:71:9: addExpr ( ( '+' | '-' ) addExpr )*
    		{
    			root_0 = (object)adaptor.Nil();

    			PushFollow(Follow._addExpr_in_expr439);
    			addExpr13 = addExpr();
    			PopFollow();

    			adaptor.AddChild(root_0, addExpr13.Tree);
    			// ReservePro.g:71:17: ( ( '+' | '-' ) addExpr )*
    			while (true) 
    			{
    				int alt1 = 2;
    				int LA1_0 = input.LA(1);

    				if ( (LA1_0 == 16 || LA1_0 == 18) )
    				{
    					alt1 = 1;
    				}

    				if (alt1 != 1)
    				{
    					break;
    				}

    				// ReservePro.g:71:19: ( '+' | '-' ) addExpr
    				set14 = (IToken)input.LT(1);
    				if ( input.LA(1) == 16 || input.LA(1) == 18 ) 
    				{
    				    input.Consume();
    				    adaptor.AddChild(root_0, (object)adaptor.Create(set14));
    				    state.errorRecovery = false;
    				}
    				else 
    				{
    				    MismatchedSetException mse = new MismatchedSetException(null,input);
    				    throw mse;
    				}

    				PushFollow(Follow._addExpr_in_expr448);
    				addExpr15 = addExpr();
    				PopFollow();

    				adaptor.AddChild(root_0, addExpr15.Tree);
    			}


    			retval.Stop = input.LT(-1);

    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}

    	}

    	catch (RecognitionException e) 
    	{
    		ReportError(e);
    		Recover(input,e);
    		retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), e);

    	} 
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "expr"


    // $ANTLR start "addExpr"
    // ReservePro.g:74:1: addExpr : multExpr ( ( '*' | '/' | '±%' ) multExpr )* ;
    [GrammarRule("addExpr")]
    private AstParserRuleReturnScope<object, IToken> addExpr()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken set17 = null;
        AstParserRuleReturnScope<object, IToken> multExpr16 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> multExpr18 = default(AstParserRuleReturnScope<object, IToken>);

        try 
    	{
    		// ReservePro.g:74:9: ( multExpr ( ( '*' | '/' | '±%' ) multExpr )* )
    		// ReservePro.g:74:11: multExpr ( ( '*' | '/' | '±%' ) multExpr )*
    		{
    			root_0 = (object)adaptor.Nil();

    			PushFollow(Follow._multExpr_in_addExpr458);
    			multExpr16 = multExpr();
    			PopFollow();

    			adaptor.AddChild(root_0, multExpr16.Tree);
    			// ReservePro.g:74:20: ( ( '*' | '/' | '±%' ) multExpr )*
    			while (true) 
    			{
    				int alt2 = 2;
    				int LA2_0 = input.LA(1);

    				if ( (LA2_0 == 15 || (LA2_0 >= 19 && LA2_0 <= 20)) )
    				{
    					alt2 = 1;
    				}

    				if (alt2 != 1)
    				{
    					break;
    				}

    				// ReservePro.g:74:21: ( '*' | '/' | '±%' ) multExpr
    				set17 = (IToken)input.LT(1);
    				if ( input.LA(1) == 15 || (input.LA(1) >= 19 && input.LA(1) <= 20) ) 
    				{
    				    input.Consume();
    				    adaptor.AddChild(root_0, (object)adaptor.Create(set17));
    				    state.errorRecovery = false;
    				}
    				else 
    				{
    				    MismatchedSetException mse = new MismatchedSetException(null,input);
    				    throw mse;
    				}

    				PushFollow(Follow._multExpr_in_addExpr472);
    				multExpr18 = multExpr();
    				PopFollow();

    				adaptor.AddChild(root_0, multExpr18.Tree);
    			}


    			retval.Stop = input.LT(-1);

    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}

    	}

    	catch (RecognitionException e) 
    	{
    		ReportError(e);
    		Recover(input,e);
    		retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), e);

    	} 
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "addExpr"


    // $ANTLR start "multExpr"
    // ReservePro.g:77:1: multExpr : powerExpr ( '^' powerExpr )* ;
    [GrammarRule("multExpr")]
    private AstParserRuleReturnScope<object, IToken> multExpr()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken char_literal20 = null;
        AstParserRuleReturnScope<object, IToken> powerExpr19 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> powerExpr21 = default(AstParserRuleReturnScope<object, IToken>);

        object char_literal20_tree=default(object);

        try 
    	{
    		// ReservePro.g:77:9: ( powerExpr ( '^' powerExpr )* )
    		// ReservePro.g:77:10: powerExpr ( '^' powerExpr )*
    		{
    			root_0 = (object)adaptor.Nil();

    			PushFollow(Follow._powerExpr_in_multExpr481);
    			powerExpr19 = powerExpr();
    			PopFollow();

    			adaptor.AddChild(root_0, powerExpr19.Tree);
    			// ReservePro.g:77:20: ( '^' powerExpr )*
    			while (true) 
    			{
    				int alt3 = 2;
    				int LA3_0 = input.LA(1);

    				if ( (LA3_0 == 21) )
    				{
    					alt3 = 1;
    				}

    				if (alt3 != 1)
    				{
    					break;
    				}

    				// ReservePro.g:77:22: '^' powerExpr
    				char_literal20=(IToken)Match(input,21,Follow._21_in_multExpr484); 
    				char_literal20_tree = (object)adaptor.Create(char_literal20);
    				adaptor.AddChild(root_0, char_literal20_tree);

    				PushFollow(Follow._powerExpr_in_multExpr486);
    				powerExpr21 = powerExpr();
    				PopFollow();

    				adaptor.AddChild(root_0, powerExpr21.Tree);
    			}


    			retval.Stop = input.LT(-1);

    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}

    	}

    	catch (RecognitionException e) 
    	{
    		ReportError(e);
    		Recover(input,e);
    		retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), e);

    	} 
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "multExpr"


    // $ANTLR start "powerExpr"
    // ReservePro.g:80:1: powerExpr : ( functionCall | '(' expr ')' | dataTable | number );
    [GrammarRule("powerExpr")]
    private AstParserRuleReturnScope<object, IToken> powerExpr()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken char_literal24 = null;
        IToken char_literal26 = null;
        AstParserRuleReturnScope<object, IToken> functionCall22 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> expr25 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> dataTable27 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> number28 = default(AstParserRuleReturnScope<object, IToken>);

        object char_literal24_tree=default(object);
        object char_literal26_tree=default(object);

        try 
    	{
    		// ReservePro.g:80:11: ( functionCall | '(' expr ')' | dataTable | number )
    		int alt4 = 4;
    		switch ( input.LA(1) ) 
    		{
    		case ID:
    			{
    			alt4 = 1;
    			}
    			break;
    		case 13:
    			{
    			alt4 = 2;
    			}
    			break;
    		case STRING:
    			{
    			alt4 = 3;
    			}
    			break;
    		case FLOAT:
    		case INT:
    			{
    			alt4 = 4;
    			}
    			break;
    		default:
    			{
    				NoViableAltException nvae_d4s0 =
    					new NoViableAltException("", 4, 0, input, 1);

    				throw nvae_d4s0;
    			}
    		}

    		switch (alt4) 
    		{
    		case 1 :
    			// ReservePro.g:80:13: functionCall
    			{
    				root_0 = (object)adaptor.Nil();

    				PushFollow(Follow._functionCall_in_powerExpr497);
    				functionCall22 = functionCall();
    				PopFollow();

    				adaptor.AddChild(root_0, functionCall22.Tree);

    			}
    			break;
    		case 2 :
    			// ReservePro.g:81:4: '(' expr ')'
    			{
    				root_0 = (object)adaptor.Nil();

    				char_literal24=(IToken)Match(input,13,Follow._13_in_powerExpr501); 
    				char_literal24_tree = (object)adaptor.Create(char_literal24);
    				adaptor.AddChild(root_0, char_literal24_tree);

    				PushFollow(Follow._expr_in_powerExpr503);
    				expr25 = expr();
    				PopFollow();

    				adaptor.AddChild(root_0, expr25.Tree);
    				char_literal26=(IToken)Match(input,14,Follow._14_in_powerExpr505); 
    				char_literal26_tree = (object)adaptor.Create(char_literal26);
    				adaptor.AddChild(root_0, char_literal26_tree);


    			}
    			break;
    		case 3 :
    			// ReservePro.g:82:4: dataTable
    			{
    				root_0 = (object)adaptor.Nil();

    				PushFollow(Follow._dataTable_in_powerExpr509);
    				dataTable27 = dataTable();
    				PopFollow();

    				adaptor.AddChild(root_0, dataTable27.Tree);

    			}
    			break;
    		case 4 :
    			// ReservePro.g:83:4: number
    			{
    				root_0 = (object)adaptor.Nil();

    				PushFollow(Follow._number_in_powerExpr513);
    				number28 = number();
    				PopFollow();

    				adaptor.AddChild(root_0, number28.Tree);

    			}
    			break;

    		}
    		retval.Stop = input.LT(-1);

    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

    	}

    	catch (RecognitionException e) 
    	{
    		ReportError(e);
    		Recover(input,e);
    		retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), e);

    	} 
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "powerExpr"


    // $ANTLR start "dataTable"
    // ReservePro.g:95:1: dataTable : STRING ;
    [GrammarRule("dataTable")]
    private AstParserRuleReturnScope<object, IToken> dataTable()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken STRING29 = null;

        object STRING29_tree=default(object);

        try 
    	{
    		// ReservePro.g:95:10: ( STRING )
    		// ReservePro.g:95:13: STRING
    		{
    			root_0 = (object)adaptor.Nil();

    			STRING29=(IToken)Match(input,STRING,Follow._STRING_in_dataTable521); 
    			STRING29_tree = (object)adaptor.Create(STRING29);
    			adaptor.AddChild(root_0, STRING29_tree);


    			retval.Stop = input.LT(-1);

    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}

    	}

    	catch (RecognitionException e) 
    	{
    		ReportError(e);
    		Recover(input,e);
    		retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), e);

    	} 
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "dataTable"


    // $ANTLR start "functionCall"
    // ReservePro.g:98:1: functionCall : ID ( '(' ( expr ( ',' expr )* )? ')' )? ;
    [GrammarRule("functionCall")]
    private AstParserRuleReturnScope<object, IToken> functionCall()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken ID30 = null;
        IToken char_literal31 = null;
        IToken char_literal33 = null;
        IToken char_literal35 = null;
        AstParserRuleReturnScope<object, IToken> expr32 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> expr34 = default(AstParserRuleReturnScope<object, IToken>);

        object ID30_tree=default(object);
        object char_literal31_tree=default(object);
        object char_literal33_tree=default(object);
        object char_literal35_tree=default(object);

        try 
    	{
    		// ReservePro.g:98:13: ID ( '(' ( expr ( ',' expr )* )? ')' )?
    		{
    			root_0 = (object)adaptor.Nil();

    			ID30=(IToken)Match(input,ID,Follow._ID_in_functionCall531); 
    			ID30_tree = (object)adaptor.Create(ID30);
    			adaptor.AddChild(root_0, ID30_tree);

    			if ( input.LA(1) == 13 )
    			{
    				char_literal31=(IToken)Match(input,13,Follow._13_in_functionCall534); 
    				char_literal31_tree = (object)adaptor.Create(char_literal31);
    				adaptor.AddChild(root_0, char_literal31_tree);

    				int LA6_0 = input.LA(1);
    				if ( LA6_0 == FLOAT || (LA6_0 >= ID && LA6_0 <= INT) || LA6_0 == STRING || LA6_0 == 13 )
    				{
    					PushFollow(Follow._expr_in_functionCall537);
    					expr32 = expr();
    					PopFollow();

    					adaptor.AddChild(root_0, expr32.Tree);

    					while ( input.LA(1) == 17 )
    					{
    						char_literal33=(IToken)Match(input,17,Follow._17_in_functionCall540); 
    						char_literal33_tree = (object)adaptor.Create(char_literal33);
    						adaptor.AddChild(root_0, char_literal33_tree);

    						PushFollow(Follow._expr_in_functionCall542);
    						expr34 = expr();
    						PopFollow();

    						adaptor.AddChild(root_0, expr34.Tree);
    					}
    				}

    				char_literal35=(IToken)Match(input,14,Follow._14_in_functionCall548); 
    				char_literal35_tree = (object)adaptor.Create(char_literal35);
    				adaptor.AddChild(root_0, char_literal35_tree);
    			}


    				retval.Stop = input.LT(-1);

    				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

    		}

    	}

    	catch (RecognitionException e) 
    	{
    		ReportError(e);
    		Recover(input,e);
    		retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), e);

    	} 
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "functionCall"

    private static class Follow
    {
        public static readonly BitSet _expr_in_formula429 = new BitSet(new ulong[]{0x0UL});
        public static readonly BitSet _EOF_in_formula431 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _addExpr_in_expr439 = new BitSet(new ulong[]{0x50002UL});
        public static readonly BitSet _set_in_expr442 = new BitSet(new ulong[]{0x2B40UL});
        public static readonly BitSet _addExpr_in_expr448 = new BitSet(new ulong[]{0x50002UL});
        public static readonly BitSet _multExpr_in_addExpr458 = new BitSet(new ulong[]{0x188002UL});
        public static readonly BitSet _set_in_addExpr461 = new BitSet(new ulong[]{0x2B40UL});
        public static readonly BitSet _multExpr_in_addExpr472 = new BitSet(new ulong[]{0x188002UL});
        public static readonly BitSet _powerExpr_in_multExpr481 = new BitSet(new ulong[]{0x200002UL});
        public static readonly BitSet _21_in_multExpr484 = new BitSet(new ulong[]{0x2B40UL});
        public static readonly BitSet _powerExpr_in_multExpr486 = new BitSet(new ulong[]{0x200002UL});
        public static readonly BitSet _functionCall_in_powerExpr497 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _13_in_powerExpr501 = new BitSet(new ulong[]{0x2B40UL});
        public static readonly BitSet _expr_in_powerExpr503 = new BitSet(new ulong[]{0x4000UL});
        public static readonly BitSet _14_in_powerExpr505 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _dataTable_in_powerExpr509 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _number_in_powerExpr513 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _STRING_in_dataTable521 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _ID_in_functionCall531 = new BitSet(new ulong[]{0x2002UL});
        public static readonly BitSet _13_in_functionCall534 = new BitSet(new ulong[]{0x6B40UL});
        public static readonly BitSet _expr_in_functionCall537 = new BitSet(new ulong[]{0x24000UL});
        public static readonly BitSet _17_in_functionCall540 = new BitSet(new ulong[]{0x2B40UL});
        public static readonly BitSet _expr_in_functionCall542 = new BitSet(new ulong[]{0x24000UL});
        public static readonly BitSet _14_in_functionCall548 = new BitSet(new ulong[]{0x2UL});
    }
}
