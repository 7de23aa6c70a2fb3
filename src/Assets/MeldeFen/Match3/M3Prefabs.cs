/*
 * Resolves token names and puzzle targets to token or GameObject instances, drawing on the
 * mechanic node singletons. A name-to-maker table is built the first time it is read, by merging a
 * built-in set with the core control's makers, and is then reused. GetGOByName and GetTokenByName
 * look names up in that table, while GetGOByTargetTypeInst calls the target's own icon maker and
 * recolors simple tokens.
 */
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Tutorial;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace Assets.MeldeFen.Match3
{
    public class M3Prefabs : Singleton<M3Prefabs>
    {
    	public InstructorController instructorBlock;
    	public FingerController instructorFinger;
    	public GameObject ChooseTokenView;
    	public Transform instructorMask;

    	/// <summary>
    	/// Stays null until TokenMakers is first read; after that the merged table is reused, so
    	/// makers added to the core control later are not picked up.
    	/// </summary>
    	private Dictionary<string, Func<AbstractToken>> _tokenMakers;

    	public Dictionary<string, Func<AbstractToken>> TokenMakers
    	{
    		get
    		{
    			if (_tokenMakers == null)
    			{
    				// The base makers go in first, followed by the makers from the M3Core control.
    				var makers = new Dictionary<string, Func<AbstractToken>>();
    				makers.AddRange(_baseTokenMakers);
    				makers.AddRange(Singleton<M3Core>.Instance.Control.TokenMakers);
    				_tokenMakers = makers;
    			}
    			return _tokenMakers;
    		}
    	}

        public GameObject GetGOByTargetTypeInst(PuzzleTargetInst target, TokenColor targetTokenColor)
		{
			var iconMaker = target.IconGO;
			if (iconMaker == null)
			{
				// A target without an icon maker returns a new empty GameObject rather than null.
				return new GameObject();
			}

			var prefab = iconMaker();

			GameObject go;
		    // The maker's result is used as a token, returning its GameObject, or else as a plain
		    // GameObject; any other type leaves go null through the as cast.
		    var token = prefab as AbstractToken;
		    if (token != null)
		    {
			    go = token.gameObject;
			    var simpleToken = token as SimpleToken;
			    if (simpleToken != null)
			    {
				    // Only SimpleToken results take the target color; other token types come back
				    // as the maker produced them.
				    simpleToken.SimplySetColor(targetTokenColor);
			    }
            }
		    else
		    {
                go = prefab as GameObject;
		    }
    		return go;
    	}

    	public GameObject GetGOByName(string mechanicName)
    	{
    	    // Flasher and Beetle are not in the maker table, so they are read straight from their
    	    // mechanic nodes.
    	    if (mechanicName.Equals("Flasher"))
	        {
    	        return AbstractMechanicNode<FlasherMechanicNode>.Instance.Flasher.gameObject;
    	    }
    	    
    	    if (mechanicName.Equals("Beetle"))
    	    {
    	        return AbstractMechanicNode<BeetleMechanicNode>.Instance.Beetle.gameObject;
    	    }

    	    var token = GetTokenByName(mechanicName);

    	    return token == null ? null : token.gameObject;
    	}

    	public AbstractToken GetTokenByName(string tokenName)
    	{
    	    Func<AbstractToken> maker;
    	    // For an unknown name, TryGetValue leaves maker null, and the next line returns null
    	    // instead of throwing.
    	    TokenMakers.TryGetValue(tokenName, out maker);

    	    return (object)maker == null ? null : maker();
    	}

        /// <summary>
        /// Each maker reads its node's Instance only when it is invoked. HoneyToken and
        /// HoneyJarToken both come from the goo node, and SimpleToken and EmptyToken both come from
        /// the cell node.
        /// </summary>
        readonly Dictionary<string, Func<AbstractToken>> _baseTokenMakers = new Dictionary<string, Func<AbstractToken>>
        { 
            {"SimpleToken", () => AbstractMechanicNode<CellMechanicNode>.Instance.SimpleToken},
            {"SnowToken", () => AbstractMechanicNode<SnowMechanicNode>.Instance.Token},
            {"StoneToken", () => AbstractMechanicNode<StoneMechanicNode>.Instance.Token},
            {"NutToken", () => AbstractMechanicNode<NutMechanicNode>.Instance.Token},
            {"ConeToken", () => AbstractMechanicNode<ConeMechanicNode>.Instance.Token},
            {"EggToken", () => AbstractMechanicNode<EggMechanicNode>.Instance.Token},
            {"HoneyToken", () => AbstractMechanicNode<GooMechanicNode>.Instance.Token},
            {"HoneyJarToken", () => AbstractMechanicNode<GooMechanicNode>.Instance.JarToken},
            {"CountdownToken", () => AbstractMechanicNode<CountdownMechanicNode>.Instance.Token},
            {"MovesAdditionToken", () => AbstractMechanicNode<MovesAdditionMechanicNode>.Instance.Token},
            {"RocketBasket", () => AbstractMechanicNode<RocketBasketMechanicNode>.Instance.Token},
            {"DuplicatorToken", () => AbstractMechanicNode<DuplicatorMechanicNode>.Instance.Token},
            {
                "EmptyToken",
                () => AbstractMechanicNode<CellMechanicNode>.Instance.EmptyToken
            },
            {
                "GlassBlockToken",
                () => AbstractMechanicNode<WaterMechanicNode>.Instance.GlassBlockToken
            },
            {"GunToken", () => AbstractMechanicNode<GunMechanicNode>.Instance.Token},
            {"AmanitaToken", () => AbstractMechanicNode<AmanitaMechanicNode>.Instance.Token},
        };

    }
}
