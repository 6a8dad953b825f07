/*
 * Runs a pause-screen inventory that slides into view, lets the player move a cursor over three
 * buttons and two columns of abilities, and responds to confirm, cancel, info and arrow input.
 * InventoryMenuModel holds the state: the selection, the slide positions, the hint-cloud fade and
 * the unlock animation. FixedUpdate and the input handlers change that state, and the nested
 * InventoryMenuView reads it every Update to place the menu, move the cursor and enable widgets
 * for whatever the game data says is known. Input is ignored while the menu slides or while an
 * unlock animation plays. Closing sets targetY back to 1100, and FixedUpdate resumes the game once
 * the menu reaches that position. Sub-menus replace gm.pauseMenu and come back here through
 * ReturnToInventoryMenu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Model half of the inventory screen. Its view is created lazily by GetView, and because the view
/// is nested it can read this class's private fields.
/// </summary>
public class InventoryMenuModel : MenuModel {
    /// <summary>
    /// Cursor positions in navigation order. Values 0–2 are the OPTIONS, RESUME and SAVE_AND_QUIT
    /// buttons, 3–12 (TUFFSTUFF..MAGIC_COMPASS) are the left column, and 13–20
    /// (BREATH_FORCE..PROPULSION_KICK) are the right column. Navigation uses the integer values
    /// directly: it adds or subtracts 1 for up and down and 10 to cross columns, so reordering or
    /// inserting members changes where every key lands.
    /// </summary>
    public enum Selection
    {
        OPTIONS, RESUME, SAVE_AND_QUIT,
        TUFFSTUFF, UNPOPPABLE, INFLATE_DEFLATE, FLOAT_FALL,
        STATIC_CLING, SUPER_BOUNCE, SONIC_BURST_PUNCH, DRAW_MAGIC, CHARGE_MAGIC,
        MAGIC_COMPASS, BREATH_FORCE, AIRBAG_FIST, FIREBALL, CRYSTAL, DEFENSE,
        THUNDER, MASABARUNE, PROPULSION_KICK
    }
    
    /// <summary>
    /// Reset in the constructor, which may move it onto the skill that is currently equipped.
    /// </summary>
    public Selection selection = Selection.RESUME;
    /// <summary>
    /// Vertical anchored position of the menu, moved 50 per FixedUpdate toward targetY. 1100 is the
    /// closed position: the view starts there, and OnCancel and the end of an animation send the
    /// menu back there.
    /// </summary>
    public float currentY = 1100f;
    /// <summary>
    /// Value of currentY before the latest FixedUpdate step, so the view can interpolate from preY
    /// to currentY between fixed steps.
    /// </summary>
    public float preY = 1100f;
    /// <summary>
    /// Position the menu slides to. It keeps the float default 0 unless assigned elsewhere, so
    /// opening moves from 1100 to 0 in 22 steps of 50. The equality checks that gate input rely on
    /// that distance being a multiple of 50.
    /// </summary>
    public float targetY;
    /// <summary>
    /// Set once by OnCancel. While no animation runs, FixedUpdate resumes the game as soon as the
    /// menu is back at or past targetY.
    /// </summary>
    public bool cancelled = false;
    /// <summary>
    /// Opacity of the hint cloud, raised only while the menu is settled. It is private but the
    /// nested view reads it directly.
    /// </summary>
    private float cloudAlpha;
    /// <summary>
    /// Key of the ability whose unlock animation is playing, compared against fixed strings in
    /// HandleAnimationFadeIn. While it is non-null, every input handler returns at once and the
    /// view hides the cloud.
    /// </summary>
    public string animationSelection = null;
    /// <summary>
    /// Animation clock in fixed-step units. The view advances it only while the menu is settled,
    /// and FixedUpdate ends the animation when it reaches 120.
    /// </summary>
    private float animationFrame = 0f;

    /// <summary>
    /// Starts the cursor on RESUME, or, when the punch or airbag fist is known, on the right-column
    /// entry that matches the current action. The checks are separate ifs, but at most one can
    /// match because currentAction holds a single value; an action outside these six leaves the
    /// cursor on RESUME.
    /// </summary>
    public InventoryMenuModel(GameMaster gm) : base(gm) {
        selection = Selection.RESUME;
        if (gm.gameData.knowsPunch || gm.gameData.KnowsAirbagFist())
        {
            if (gm.gameData.currentAction == GameData.ActionEnum.FIST)
            {
                selection = Selection.AIRBAG_FIST;
            }
            if (gm.gameData.currentAction == GameData.ActionEnum.FIREBALL)
            {
                selection = Selection.FIREBALL;
            }
            if (gm.gameData.currentAction == GameData.ActionEnum.CRYSTAL)
            {
                selection = Selection.CRYSTAL;
            }
            if (gm.gameData.currentAction == GameData.ActionEnum.DEFENSE)
            {
                selection = Selection.DEFENSE;
            }
            if (gm.gameData.currentAction == GameData.ActionEnum.THUNDER)
            {
                selection = Selection.THUNDER;
            }
            if (gm.gameData.currentAction == GameData.ActionEnum.SWORD)
            {
                selection = Selection.MASABARUNE;
            }
        }
    }

    /// <summary>
    /// Creates the view on the first call and returns the same instance afterwards. Creating it
    /// activates the inventory UI and performs all the name lookups, so these happen only once per
    /// model.
    /// </summary>
    public override MenuView GetView() {
        if (view == null) {
            view = new InventoryMenuView(this);
        }
        return view;
    }

    public override void FixedUpdate()
    {
        // Ratio of frame time to fixed step, used only to scale the cloud fade. When the two times
        // are equal it is 1.
        float frameMultiplier = Time.deltaTime / Time.fixedDeltaTime;

        // handle slide up/down transition
        preY = currentY;
        // Moves a fixed 50 units per call with no clamp. From 1100 toward 0 it passes 1050, 1000,
        // … and lands exactly on 0 after 22 calls, after which neither branch runs and preY equals
        // currentY.
        if (currentY < targetY) {
            currentY += 50f;
        } else if (currentY > targetY) {
            currentY -= 50f;
        }
        base.FixedUpdate ();

        // if done sliding down and menu cancelled, resume game
        if (animationSelection == null && cancelled && currentY >= targetY) {
            // Reached only after OnCancel, and only once the slide back reaches targetY (1100).
            // The game therefore resumes after the closing slide, not at the keypress.
            gm.ResumePausedGame ();
        }
        // if done with animation close InventoryMenu
        if (animationSelection != null) {
            // After 120 animation frames, start the slide out. The targetY != 1100 test lets this
            // branch run on a single call, so the closing sound plays once.
            if (animationFrame >= 120 && targetY != 1100) {
                targetY = 1100f;
                gm.soundManager.PlayGlobalSound2 (gm.soundManager.portalUnsuckSound, 0.75f, 0.75f, 3f, 3f);
            }
            // Resume only when the animation is done and the slide back to 1100 has also finished.
            if (animationFrame >= 120 && currentY == targetY) {
                gm.ResumePausedGame ();
            }
        }
        // clouds
        if (cloudAlpha < 1f && currentY == targetY) {
            // At multiplier 1 the cloud goes from 0 to full after 34 calls (33 × 0.03 = 0.99, 34 ×
            // 0.03 = 1.02), so the last step can pass 1 slightly.
            cloudAlpha += frameMultiplier * 0.03f;
        }

        // Testing shortcut available only in QA mode. F9 on any of the three buttons turns on
        // every listed ability and upgrade, and F9 on an ability entry toggles that entry's own
        // flag. INFLATE_DEFLATE has no branch below, so F9 on it changes nothing.
        if (gm.QA_MODE && Input.GetKeyDown(KeyCode.F9)) {
            // Values below TUFFSTUFF are the OPTIONS, RESUME and SAVE_AND_QUIT buttons.
            if ((int)selection < (int)Selection.TUFFSTUFF) {
                gm.gameData.knowsFireball = true;
                gm.gameData.knowsCrystal = true;
                gm.gameData.knowsDefense = true;
                gm.gameData.knowsThunder = true;

                gm.gameData.upgradeAirbagFist = true;
                gm.gameData.upgradeBreathForce = true;
                gm.gameData.upgradeChargeMagic = true;
                gm.gameData.upgradeDrawMagic = true;
                gm.gameData.upgradeFloatFall = true;
                gm.gameData.upgradeMagicCompass = true;
                gm.gameData.upgradeMasterSword = true;
                gm.gameData.upgradePropulsionKick = true;
                gm.gameData.upgradeSonicBurstPunch = true;
                gm.gameData.upgradeStaticCling = true;
                gm.gameData.upgradeSuperBounce = true;
                gm.gameData.upgradeSword = true;
                gm.gameData.upgradeTufferStuff = true;
                gm.gameData.upgradeTuffStuff = true;
                gm.gameData.upgradeUnpoppable = true;
            }
            else if (selection == Selection.AIRBAG_FIST)
            {
                gm.gameData.upgradeAirbagFist = !gm.gameData.upgradeAirbagFist;
            }
            else if (selection == Selection.FIREBALL)
            {
                gm.gameData.knowsFireball = !gm.gameData.knowsFireball;
            }
            else if (selection == Selection.CRYSTAL)
            {
                gm.gameData.knowsCrystal = !gm.gameData.knowsCrystal;
            }
            else if (selection == Selection.DEFENSE)
            {
                gm.gameData.knowsDefense = !gm.gameData.knowsDefense;
            }
            else if (selection == Selection.THUNDER)
            {
                gm.gameData.knowsThunder = !gm.gameData.knowsThunder;
            }
            else if (selection == Selection.MASABARUNE)
            {
                // Three-step cycle: neither → sword → sword plus master sword → neither. The else
                // branch also clears a master sword that is set without the base sword.
                if (!gm.gameData.upgradeSword && !gm.gameData.upgradeMasterSword)
                {
                    gm.gameData.upgradeSword = true;
                }
                else if (gm.gameData.upgradeSword && !gm.gameData.upgradeMasterSword)
                {
                    gm.gameData.upgradeMasterSword = true;
                }
                else
                {
                    gm.gameData.upgradeSword = false;
                    gm.gameData.upgradeMasterSword = false;
                }
            }
            else if (selection == Selection.TUFFSTUFF)
            {
                // Same three-step cycle for the two tiers: neither → TuffStuff → TuffStuff plus
                // TufferStuff → neither. TufferStuff set alone also falls to the clearing branch.
                if (!gm.gameData.upgradeTuffStuff && !gm.gameData.upgradeTufferStuff)
                {
                    gm.gameData.upgradeTuffStuff = true;
                }
                else if (gm.gameData.upgradeTuffStuff && !gm.gameData.upgradeTufferStuff)
                {
                    gm.gameData.upgradeTufferStuff = true;
                }
                else
                {
                    gm.gameData.upgradeTuffStuff = false;
                    gm.gameData.upgradeTufferStuff = false;
                }
            }
            else if (selection == Selection.UNPOPPABLE)
            {
                gm.gameData.upgradeUnpoppable = !gm.gameData.upgradeUnpoppable;
            }
            else if (selection == Selection.SUPER_BOUNCE)
            {
                gm.gameData.upgradeSuperBounce = !gm.gameData.upgradeSuperBounce;
            }
            else if (selection == Selection.STATIC_CLING)
            {
                gm.gameData.upgradeStaticCling = !gm.gameData.upgradeStaticCling;
            }
            else if (selection == Selection.SONIC_BURST_PUNCH)
            {
                gm.gameData.upgradeSonicBurstPunch = !gm.gameData.upgradeSonicBurstPunch;
            }
            else if (selection == Selection.PROPULSION_KICK)
            {
                gm.gameData.upgradePropulsionKick = !gm.gameData.upgradePropulsionKick;
            }
            else if (selection == Selection.BREATH_FORCE)
            {
                gm.gameData.upgradeBreathForce = !gm.gameData.upgradeBreathForce;
            }
            else if (selection == Selection.CHARGE_MAGIC)
            {
                gm.gameData.upgradeChargeMagic = !gm.gameData.upgradeChargeMagic;
            }
            else if (selection == Selection.DRAW_MAGIC)
            {
                gm.gameData.upgradeDrawMagic = !gm.gameData.upgradeDrawMagic;
            }
            else if (selection == Selection.FLOAT_FALL)
            {
                gm.gameData.upgradeFloatFall = !gm.gameData.upgradeFloatFall;
            }
            else if (selection == Selection.MAGIC_COMPASS)
            {
                gm.gameData.upgradeMagicCompass = !gm.gameData.upgradeMagicCompass;
            }
        }
    }
    
    /// <summary>
    /// Starts closing by marking the menu cancelled and sending it back to 1100; FixedUpdate
    /// resumes the game when it arrives. It is ignored during an unlock animation, which closes by
    /// itself. A second call is ignored so the sound plays only once. Unlike the other handlers, it
    /// is accepted while the menu is still sliding.
    /// </summary>
    public override void OnCancel()
    {
        if (animationSelection != null) {
            return;
        }

		if (cancelled) {
			return;
		}
		cancelled = true;
		targetY = 1100f;
        gm.soundManager.PlayGlobalSound2(gm.soundManager.portalUnsuckSound, 0.75f, 0.75f, 3f, 3f);
    }
    
    /// <summary>
    /// Acts on the selected entry once the menu is settled and no animation plays. RESUME closes
    /// the menu the same way cancel does. SAVE_AND_QUIT and OPTIONS replace gm.pauseMenu with a
    /// sub-menu that calls ReturnToInventoryMenu to come back. A right-column skill becomes the
    /// current action, which the view then shows through its Active and Fade images. Left-column
    /// entries, BREATH_FORCE and PROPULSION_KICK match no branch and do nothing, not even a sound.
    /// </summary>
    public override void OnConfirm()
    {
        if (animationSelection != null) {
            return;
        }

        if (currentY != targetY) {
            // don't allow confirm while sliding
            return;
        }
        if (selection == Selection.RESUME) {
            OnCancel();
        } else if (selection == Selection.SAVE_AND_QUIT) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // The query gets QuitGame for yes and ReturnToInventoryMenu for no. The callbacks are
            // bound to this instance, so saying no restores the same cursor and slide state.
            gm.pauseMenu = new YesNoQueryModel(gm, Util.Localize("QUIT.AND.RETURN.TO.THE.MAIN.MENU"), QuitGame, ReturnToInventoryMenu);
        } else if (selection == Selection.OPTIONS) {
            // Music is paused only on this path; ReturnToInventoryMenu unpauses it on the way
            // back.
            gm.soundManager.PauseMusic();
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // The lambda lets the options menu place its own follow-up menus into gm.pauseMenu.
            gm.pauseMenu = new OptionsMenuModel(gm, ReturnToInventoryMenu, (m) => gm.pauseMenu = m, true);
        } else if (selection == Selection.AIRBAG_FIST) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.gameData.currentAction = GameData.ActionEnum.FIST;
        } else if (selection == Selection.FIREBALL) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.gameData.currentAction = GameData.ActionEnum.FIREBALL;
        } else if (selection == Selection.CRYSTAL) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.gameData.currentAction = GameData.ActionEnum.CRYSTAL;
        } else if (selection == Selection.DEFENSE) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.gameData.currentAction = GameData.ActionEnum.DEFENSE;
        } else if (selection == Selection.THUNDER) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.gameData.currentAction = GameData.ActionEnum.THUNDER;
        } else if (selection == Selection.MASABARUNE) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.gameData.currentAction = GameData.ActionEnum.SWORD;
        }
    }

    /// <summary>
    /// Yes-callback of the quit query. It resumes the paused game first and then starts the title
    /// screen.
    /// </summary>
    public void QuitGame() {
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
        gm.ResumePausedGame();
        gm.StartTitleScreen();
    }

    /// <summary>
    /// Shared back-callback for the quit query, the options menu and the ability reader. It
    /// unpauses music, reinstalls this same instance as gm.pauseMenu, which keeps the selection and
    /// positions unchanged, and deactivates the library reader UI object.
    /// </summary>
    public void ReturnToInventoryMenu() {
        gm.soundManager.UnpauseMusic();
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
        gm.pauseMenu = this;
        gm.uiManager.libraryReaderMenu.SetActive(false);
    }
    
    /// <summary>
    /// Opens the ability-reference reader for any ability entry, meaning every value above
    /// SAVE_AND_QUIT (2). It does nothing on the three buttons. It uses the same settle and
    /// animation guards as OnConfirm.
    /// </summary>
    public override void OnY() {
        if (animationSelection != null) {
            return;
        }

        if (currentY != targetY) {
            // don't allow Y while sliding
            return;
        }
        if ((int)selection > (int)Selection.SAVE_AND_QUIT) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            InventoryReaderMenuModel inventoryMenu = new InventoryReaderMenuModel(gm, ReturnToInventoryMenu, Util.Localize("ABILITY.REFERENCE"));
            // Pages for the selected ability are loaded before the reader is installed as
            // gm.pauseMenu, so the reader is complete the first time it runs.
            inventoryMenu.GetInventoryInfoPages (selection);

            gm.pauseMenu = inventoryMenu;
        }
    }
    
    /// <summary>
    /// Returns true when the cursor is on an ability the game data reports as not known, which
    /// navigation must skip. None of the tests covers the three buttons, so they are always valid.
    /// Each test matches the visibility rule UpdateLayout uses for the same entry's box. For
    /// example, INFLATE_DEFLATE counts only with the CAN_SWITCH float ability.
    /// </summary>
    private bool SelectionInvalid() {
        if (selection == Selection.TUFFSTUFF && !gm.gameData.KnowsTuffStuff() && !gm.gameData.KnowsTufferStuff()) {
			return true;
		}
		if (selection == Selection.UNPOPPABLE && !gm.gameData.KnowsUnpoppable()) {
			return true;
		}
		if (selection == Selection.INFLATE_DEFLATE && gm.gameData.floatAbility != GameData.FloatAbilitiesEnum.CAN_SWITCH) {
			return true;
		}
		if (selection == Selection.FLOAT_FALL && !gm.gameData.KnowsFloatFall()) {
			return true;
		}
		if (selection == Selection.STATIC_CLING && !gm.gameData.KnowsStaticCling()) {
			return true;
		}
		if (selection == Selection.SUPER_BOUNCE && !gm.gameData.KnowsSuperBounce()) {
			return true;
		}
		if (selection == Selection.SONIC_BURST_PUNCH && !gm.gameData.KnowsSonicBurstPunch()) {
			return true;
		}
		if (selection == Selection.DRAW_MAGIC && !gm.gameData.KnowsDrawMagic()) {
			return true;
		}
		if (selection == Selection.CHARGE_MAGIC && !gm.gameData.KnowsChargeMagic()) {
			return true;
		}
		if (selection == Selection.MAGIC_COMPASS && !gm.gameData.KnowsMagicCompass()) {
			return true;
		}
		if (selection == Selection.BREATH_FORCE && !gm.gameData.KnowsBreathForce()) {
			return true;
		}
		// AIRBAG_FIST is valid with either the plain punch or the airbag fist, the same test the
		// constructor uses before preselecting a skill.
		if (selection == Selection.AIRBAG_FIST && !gm.gameData.knowsPunch && !gm.gameData.KnowsAirbagFist()) {
			return true;
		}
		if (selection == Selection.FIREBALL && !gm.gameData.KnowsFireball()) {
			return true;
		}
		if (selection == Selection.CRYSTAL && !gm.gameData.KnowsCrystal()) {
			return true;
		}
		if (selection == Selection.DEFENSE && !gm.gameData.KnowsDefense()) {
			return true;
		}
		if (selection == Selection.THUNDER && !gm.gameData.KnowsThunder()) {
			return true;
		}
		// The master sword is not tested separately here; only KnowsSword decides.
		if (selection == Selection.MASABARUNE && !gm.gameData.KnowsSword()) {
			return true;
		}
		if (selection == Selection.PROPULSION_KICK && !gm.gameData.KnowsPropulsionKick()) {
			return true;
		}
        return false;
    }
    
    /// <summary>
    /// True when every left-column entry (TUFFSTUFF..MAGIC_COMPASS) fails its SelectionInvalid
    /// test, so its terms must stay in step with those tests. Left/Right navigation enters the
    /// column only when this is false and then walks up to a known entry. That walk has no other
    /// stopping point.
    /// </summary>
    private bool LeftColumnInvalid() {
		if (
			!gm.gameData.KnowsTuffStuff() && !gm.gameData.KnowsTufferStuff() && 
			!gm.gameData.KnowsUnpoppable() && 
			gm.gameData.floatAbility != GameData.FloatAbilitiesEnum.CAN_SWITCH && 
			!gm.gameData.KnowsFloatFall() &&
			!gm.gameData.KnowsStaticCling() &&
            !gm.gameData.KnowsSuperBounce() &&
			!gm.gameData.KnowsSonicBurstPunch() &&
			!gm.gameData.KnowsDrawMagic() &&
			!gm.gameData.KnowsChargeMagic() &&
            !gm.gameData.KnowsMagicCompass()
			) {
			return true;
		}
        return false;
    }
    
    /// <summary>
    /// True when every right-column entry (BREATH_FORCE..PROPULSION_KICK) fails its
    /// SelectionInvalid test. It has the same pairing with SelectionInvalid as LeftColumnInvalid,
    /// and the view also uses it to decide whether the info hint appears.
    /// </summary>
    private bool RightColumnInvalid() {
    	if (
			!gm.gameData.KnowsBreathForce() && 
			!gm.gameData.knowsPunch && !gm.gameData.KnowsAirbagFist() &&
			!gm.gameData.KnowsFireball() &&
			!gm.gameData.KnowsCrystal() &&
			!gm.gameData.KnowsDefense() &&
			!gm.gameData.KnowsThunder() &&
			!gm.gameData.KnowsSword() &&
			!gm.gameData.KnowsPropulsionKick()
    		) {
			return true;
    	}
    	return false;
    }
    
    /// <summary>
    /// Moves the cursor down within its group and wraps at the group's end: SAVE_AND_QUIT to
    /// OPTIONS, PROPULSION_KICK to BREATH_FORCE and MAGIC_COMPASS to TUFFSTUFF. An unknown ability
    /// is skipped by calling OnDownKey again, and the click plays only on the call that lands on a
    /// valid entry. Example: from FIREBALL with CRYSTAL unknown and DEFENSE known, the first call
    /// moves to CRYSTAL and recurses, and the second lands on DEFENSE and clicks.
    /// </summary>
    public override void OnDownKey() {
        if (animationSelection != null) {
            return;
        }

        if (currentY != targetY) {
            // don't allow input while sliding
            return;
        }
        // The buttons run OPTIONS, RESUME, SAVE_AND_QUIT from top to bottom (cursor y -321, -371,
        // -419). So +1 moves down, and only the last button needs to wrap.
        if (selection == Selection.SAVE_AND_QUIT) {
            selection = Selection.OPTIONS;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        } else if (selection == Selection.PROPULSION_KICK) {
            selection = Selection.BREATH_FORCE;
            // skip to skills columns to avoid infinite loop
            if (SelectionInvalid()) {
				OnDownKey();
			} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			}
        } else if (selection == Selection.MAGIC_COMPASS) {
		    selection = Selection.TUFFSTUFF;
            if (SelectionInvalid()) {
				OnDownKey();
			} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			}
        } else {
            // select your next selection
            selection = (Selection)(int)selection + 1;
            // Each recursive call repeats the guards and wrap checks, so skipping stays inside the
            // current column. It stops only at a known entry, which the column is expected to
            // contain.
            if (SelectionInvalid()) {
                // skip your selection to the next one
                OnDownKey();
            } else {
                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            }
        }
    }
    
    /// <summary>
    /// Mirror of OnDownKey: it steps to the previous entry, wraps OPTIONS to SAVE_AND_QUIT,
    /// BREATH_FORCE to PROPULSION_KICK and TUFFSTUFF to MAGIC_COMPASS, and recurses past unknown
    /// abilities. OnLeftKey and OnRightKey also call it when they land on an unknown entry. It then
    /// climbs to the nearest known entry above, wrapping to the column's bottom if needed.
    /// </summary>
    public override void OnUpKey() {
        if (animationSelection != null) {
            return;
        }

        if (currentY != targetY) {
            // don't allow input while sliding
            return;
        }
        // Going up from the top button wraps to the bottom one; the other two buttons go up
        // through the -1 branch.
        if (selection == Selection.OPTIONS) {
            selection = Selection.SAVE_AND_QUIT;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        } else if (selection == Selection.BREATH_FORCE) {
		    selection = Selection.PROPULSION_KICK;
            if (SelectionInvalid()) {
				OnUpKey();
			} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			}
        } else if (selection == Selection.TUFFSTUFF) {
            // skip to skills columns to avoid infinite loop
            selection = Selection.MAGIC_COMPASS;
            if (SelectionInvalid()) {
				OnUpKey();
			} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			}
        } else {
            // select your previous selection
            selection = (Selection)(int)selection - 1;
            if (SelectionInvalid()) {
                // skip your selection to the previous one
                OnUpKey();
            } else {
                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            }
        }
    }
    
    /// <summary>
    /// From the left column the cursor always goes to RESUME. From the right column it shifts 10
    /// back to the same row of the left column. From the buttons it jumps to PROPULSION_KICK at the
    /// bottom of the right column. If the target column has no known entry, the method calls itself
    /// from there to pass on to the next group. If only the landing entry is unknown, OnUpKey
    /// climbs to a known one. Example: from FIREBALL (15) the cursor lands on INFLATE_DEFLATE (5);
    /// without CAN_SWITCH, OnUpKey moves it to UNPOPPABLE or higher.
    /// </summary>
    public override void OnLeftKey() {
        if (animationSelection != null) {
            return;
        }

        if (currentY != targetY) {
            // don't allow input while sliding
            return;
        }
        if ((int)selection >= (int)Selection.TUFFSTUFF && (int)selection <= (int)Selection.MAGIC_COMPASS) {
			selection = Selection.RESUME;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        } else if ((int)selection >= (int)Selection.BREATH_FORCE && (int)selection <= (int)Selection.PROPULSION_KICK) {
            // Right-column values 13..20 map to left-column values 3..10. So BREATH_FORCE pairs
            // with TUFFSTUFF and PROPULSION_KICK with DRAW_MAGIC.
            selection = (Selection)(int)selection - 10;
            if (LeftColumnInvalid()) {
				// With the left column empty, the recursive call takes the left-column branch and
				// lands on RESUME.
				OnLeftKey();
			} else if (SelectionInvalid()) {
    			OnUpKey();
    		} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			}
        } else if ((int)selection >= (int)Selection.OPTIONS && (int)selection <= (int)Selection.SAVE_AND_QUIT) {
            selection = Selection.PROPULSION_KICK;
            if (RightColumnInvalid()) {
				// With the right column empty, the recursive call takes the right-column branch
				// from PROPULSION_KICK to DRAW_MAGIC. If the left column is empty too, it
				// continues to RESUME, so the chain always ends on a button.
				OnLeftKey();
			} else if (SelectionInvalid()) {
    			OnUpKey();
    		} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			}
        }
    }
    
    /// <summary>
    /// From the right column the cursor always goes to RESUME. The buttons shift 10 into the left
    /// column: OPTIONS→DRAW_MAGIC, RESUME→CHARGE_MAGIC, SAVE_AND_QUIT→MAGIC_COMPASS. The left
    /// column shifts 10 into the right column. The same empty-column recursion and OnUpKey fallback
    /// as in OnLeftKey apply.
    /// </summary>
    public override void OnRightKey() {
        if (animationSelection != null) {
            return;
        }

        if (currentY != targetY) {
            // don't allow input while sliding
            return;
        }
        if ((int)selection >= (int)Selection.BREATH_FORCE && (int)selection <= (int)Selection.PROPULSION_KICK) {
            selection = Selection.RESUME;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        } else if ((int)selection >= (int)Selection.OPTIONS && (int)selection <= (int)Selection.SAVE_AND_QUIT) {
            selection = (Selection)(int)selection + 10;
            if (LeftColumnInvalid()) {
				// Recursing from a left-column value carries the cursor on to the right column. If
				// that column is empty as well, it continues to RESUME.
				OnRightKey();
			} else if (SelectionInvalid()) {
    			OnUpKey();
    		} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			}
        } else if ((int)selection >= (int)Selection.TUFFSTUFF && (int)selection <= (int)Selection.MAGIC_COMPASS) {
            // Only values up to DRAW_MAGIC (10) have a +10 partner, DRAW_MAGIC itself giving 20
            // (PROPULSION_KICK). CHARGE_MAGIC and MAGIC_COMPASS would give 21 and 22, which are
            // not members, so they go to PROPULSION_KICK directly.
            if ((int)selection <= (int)Selection.DRAW_MAGIC) {
                selection = (Selection)(int)selection + 10;
            } else {
                selection = Selection.PROPULSION_KICK;
            }
            if (RightColumnInvalid()) {
				OnRightKey();
			} else if (SelectionInvalid()) {
    			OnUpKey();
    		} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
			}
        }
    }
    
    /// <summary>
    /// Chooses which of the two layouts and cursor tables the view uses. In a level it follows the
    /// character's float state (floating or morphing in); on the world map it is always true; with
    /// neither, it is false. The level is checked first, so a loaded level takes precedence over
    /// the world map.
    /// </summary>
    public bool IsFloatMode() {
    	if (gm.level != null) {
			return gm.level.chris.FloatState == ChrisModel.FloatStateEnum.FLOATING || gm.level.chris.FloatState == ChrisModel.FloatStateEnum.MORPH_IN;
		} else if (gm.worldMap != null) {
			return true;
		}
        return false;
    }
    
    /// <summary>
    /// The book shelf appears once the librarian intro flag or any of the eight book flags is set.
    /// The view then enables each book image from its own flag.
    /// </summary>
    public bool ShowBooks() {
        return gm.gameData.IsFlagSet("HeardLibrarianIntro") || 
        gm.gameData.IsFlagSet("GotSkyBookJ") ||
        gm.gameData.IsFlagSet("GotSkyBookL") ||
        gm.gameData.IsFlagSet("GotSkyBookM") ||
        gm.gameData.IsFlagSet("GotSkyBookP1") ||
        gm.gameData.IsFlagSet("GotSkyBookP2") ||
        gm.gameData.IsFlagSet("GotSkyBookS") ||
        gm.gameData.IsFlagSet("GotSkyBookU") ||
        gm.gameData.IsFlagSet("GotSkyBookW");
    }
    
    /// <summary>
    /// The flag shelf appears once the kid intro flag or any of the eight country flags is set. The
    /// view then enables each flag image from its own game flag.
    /// </summary>
    public bool ShowFlags() {
        return gm.gameData.IsFlagSet("HeardKidIntro") || 
        gm.gameData.IsFlagSet("GotFlagMalaysia") ||
        gm.gameData.IsFlagSet("GotFlagRussia") ||
        gm.gameData.IsFlagSet("GotFlagRomania") ||
        gm.gameData.IsFlagSet("GotFlagUSA") ||
        gm.gameData.IsFlagSet("GotFlagMexico") ||
        gm.gameData.IsFlagSet("GotFlagChile") ||
        gm.gameData.IsFlagSet("GotFlagAustralia") ||
        gm.gameData.IsFlagSet("GotFlagJapan");
    }

    /// <summary>
    /// Unity UI half of the menu. The constructor resolves every widget once by name. Update,
    /// called every frame, repositions the menu and cursor and rewrites every widget's visibility
    /// and text from the model and game data, so nothing shown carries over between frames.
    /// </summary>
    public class InventoryMenuView : MenuView {

        /// <summary>
        /// Cursor image, moved to a hand-placed coordinate per selection and hidden during unlock
        /// animations.
        /// </summary>
        private Image cursor;

        private InventoryMenuModel model;
        private RectTransform menuTransform;
        private Text healthText, cookiesText, heliumText, magicText;

        /// <summary>
        /// Two copies of the same widget set, one per layout. Update shows one and scales the other
        /// to zero, depending on IsFloatMode.
        /// </summary>
        private GameObject normalMenu;
        private AbilitiesLayout normal;
        private GameObject floatingMenu;
        private AbilitiesLayout floating;

        /// <summary>
        /// Container objects scaled to zero while their shelf is hidden; the individual images are
        /// toggled only while the shelf is shown.
        /// </summary>
        private GameObject flags;
        private Image flagAustralia, flagMalaysia, flagRussia, flagUSA, flagChile, flagMexico, flagRomania, flagJapan;
        private GameObject books;
        private Image book1, book2, book3, book4, book5, book6, book7, book8;
        private Text pressForInfoText, completionText;

        private Text cloudText;
        private Image cloud;

        /// <summary>
        /// Activates the inventory UI before any lookup, because GameObject.Find returns only
        /// active objects. Every widget is then resolved by its scene name, so renaming a scene
        /// object breaks construction here. Finally the menu is placed at model.currentY so the
        /// first frame draws at the start of the slide.
        /// </summary>
        public InventoryMenuView(InventoryMenuModel model) : base() {
            // objects
            model.gm.uiManager.inventoryMenu.SetActive(true);

            // prefabs backgrounds
            this.menuTransform = model.gm.uiManager.inventoryMenu.GetComponent<RectTransform>();
            this.cursor = GameObject.Find("InventoryMenuCursor").GetComponent<Image>();
            this.healthText = GameObject.Find("InventoryMenuHealthText").GetComponent<Text>();
            this.cookiesText = GameObject.Find("InventoryMenuCookiesText").GetComponent<Text>();
            this.heliumText = GameObject.Find("InventoryMenuHeliumText").GetComponent<Text>();
            this.magicText = GameObject.Find("InventoryMenuMagicText").GetComponent<Text>();
            this.pressForInfoText = GameObject.Find("InventoryMenuInfoText").GetComponent<Text>();
            this.completionText = GameObject.Find("InventoryMenuCompletionText").GetComponent<Text>();

            this.cloudText = GameObject.Find("InventoryMenuCloudText").GetComponent<Text>();
            this.cloud = GameObject.Find("InventoryMenuCloud").GetComponent<Image>();

            // normal menu
            this.normalMenu = GameObject.Find("InventoryMenuNormal");

            // normal is a struct field, so these assignments write into the view's own copy in
            // place. The struct holds only references, so passing it to UpdateLayout by value
            // still reaches the same UI objects.
            this.normal.HeaderShirts = GameObject.Find("InventoryMenuNormalHeaderShirts").GetComponent<Image> ();
            this.normal.Header2Shirts = GameObject.Find("InventoryMenuNormalHeader2Shirts").GetComponent<Text> ();
            this.normal.HeaderStomach = GameObject.Find("InventoryMenuNormalHeaderStomach").GetComponent<Image> ();
            this.normal.Header2Stomach = GameObject.Find("InventoryMenuNormalHeader2Stomach").GetComponent<Text> ();
            this.normal.HeaderMagic = GameObject.Find("InventoryMenuNormalHeaderMagic").GetComponent<Image> ();
            this.normal.Header2Magic = GameObject.Find("InventoryMenuNormalHeader2Magic").GetComponent<Text> ();
            this.normal.HeaderMouth = GameObject.Find("InventoryMenuNormalHeaderMouth").GetComponent<Image> ();
            this.normal.Header2Mouth = GameObject.Find("InventoryMenuNormalHeader2Mouth").GetComponent<Text> ();
            this.normal.HeaderSkills = GameObject.Find("InventoryMenuNormalHeaderSkills").GetComponent<Image> ();
            this.normal.Header2Skills = GameObject.Find("InventoryMenuNormalHeader2Skills").GetComponent<Text> ();
            this.normal.HeaderFeet = GameObject.Find("InventoryMenuNormalHeaderFeet").GetComponent<Image> ();
            this.normal.Header2Feet = GameObject.Find("InventoryMenuNormalHeader2Feet").GetComponent<Text> ();

            this.normal.BoxShirts1 = GameObject.Find("InventoryMenuNormalBoxShirts1").GetComponent<Image> ();
            this.normal.BoxShirts2 = GameObject.Find("InventoryMenuNormalBoxShirts2").GetComponent<Image> ();
            this.normal.BoxStomach1 = GameObject.Find("InventoryMenuNormalBoxStomach1").GetComponent<Image> ();
            this.normal.BoxStomach2 = GameObject.Find("InventoryMenuNormalBoxStomach2").GetComponent<Image> ();
            this.normal.BoxStomach3 = GameObject.Find("InventoryMenuNormalBoxStomach3").GetComponent<Image> ();
            this.normal.BoxStomach4 = GameObject.Find("InventoryMenuNormalBoxStomach4").GetComponent<Image> ();
            this.normal.BoxStomach5 = GameObject.Find("InventoryMenuNormalBoxStomach5").GetComponent<Image> ();
            this.normal.BoxMagic1 = GameObject.Find("InventoryMenuNormalBoxMagic1").GetComponent<Image> ();
            this.normal.BoxMagic2 = GameObject.Find("InventoryMenuNormalBoxMagic2").GetComponent<Image> ();
            this.normal.BoxMagic3 = GameObject.Find("InventoryMenuNormalBoxMagic3").GetComponent<Image> ();
            this.normal.BoxMouth = GameObject.Find("InventoryMenuNormalBoxMouth").GetComponent<Image> ();
            this.normal.BoxSkills1 = GameObject.Find("InventoryMenuNormalBoxSkills1").GetComponent<Image> ();
            this.normal.BoxSkills2 = GameObject.Find("InventoryMenuNormalBoxSkills2").GetComponent<Image> ();
            this.normal.BoxSkills3 = GameObject.Find("InventoryMenuNormalBoxSkills3").GetComponent<Image> ();
            this.normal.BoxSkills4 = GameObject.Find("InventoryMenuNormalBoxSkills4").GetComponent<Image> ();
            this.normal.BoxSkills5 = GameObject.Find("InventoryMenuNormalBoxSkills5").GetComponent<Image> ();
            this.normal.BoxSkills6 = GameObject.Find("InventoryMenuNormalBoxSkills6").GetComponent<Image> ();
            this.normal.BoxFeet = GameObject.Find("InventoryMenuNormalBoxFeet").GetComponent<Image> ();

            // prefabs text
            this.normal.Icon1 = GameObject.Find("InventoryMenuNormalIconSkills1").GetComponent<Image> ();
            this.normal.Icon2 = GameObject.Find("InventoryMenuNormalIconSkills2").GetComponent<Image> ();
            this.normal.Icon3 = GameObject.Find("InventoryMenuNormalIconSkills3").GetComponent<Image> ();
            this.normal.Icon4 = GameObject.Find("InventoryMenuNormalIconSkills4").GetComponent<Image> ();
            this.normal.Icon5 = GameObject.Find("InventoryMenuNormalIconSkills5").GetComponent<Image> ();
            this.normal.Icon6 = GameObject.Find("InventoryMenuNormalIconSkills6").GetComponent<Image> ();
            this.normal.TextShirts1 = GameObject.Find("InventoryMenuNormalTextShirts1").GetComponent<Text> ();
            this.normal.TextShirts2 = GameObject.Find("InventoryMenuNormalTextShirts2").GetComponent<Text> ();
            this.normal.TextStomach1 = GameObject.Find("InventoryMenuNormalTextStomach1").GetComponent<Text> ();
            this.normal.TextStomach2 = GameObject.Find("InventoryMenuNormalTextStomach2").GetComponent<Text> ();
            this.normal.TextStomach3 = GameObject.Find("InventoryMenuNormalTextStomach3").GetComponent<Text> ();
            this.normal.TextStomach4 = GameObject.Find("InventoryMenuNormalTextStomach4").GetComponent<Text> ();
            this.normal.TextStomach5 = GameObject.Find("InventoryMenuNormalTextStomach5").GetComponent<Text> ();
            this.normal.TextMagic1 = GameObject.Find("InventoryMenuNormalTextMagic1").GetComponent<Text> ();
            this.normal.TextMagic2 = GameObject.Find("InventoryMenuNormalTextMagic2").GetComponent<Text> ();
            this.normal.TextMagic3 = GameObject.Find("InventoryMenuNormalTextMagic3").GetComponent<Text> ();
            this.normal.TextMouth = GameObject.Find("InventoryMenuNormalTextMouth").GetComponent<Text> ();
            this.normal.TextSkills1 = GameObject.Find("InventoryMenuNormalTextSkills1").GetComponent<Text> ();
            this.normal.TextSkills2 = GameObject.Find("InventoryMenuNormalTextSkills2").GetComponent<Text> ();
            this.normal.TextSkills3 = GameObject.Find("InventoryMenuNormalTextSkills3").GetComponent<Text> ();
            this.normal.TextSkills4 = GameObject.Find("InventoryMenuNormalTextSkills4").GetComponent<Text> ();
            this.normal.TextSkills5 = GameObject.Find("InventoryMenuNormalTextSkills5").GetComponent<Text> ();
            this.normal.TextSkills6 = GameObject.Find("InventoryMenuNormalTextSkills6").GetComponent<Text> ();
            this.normal.TextFeet = GameObject.Find("InventoryMenuNormalTextFeet").GetComponent<Text> ();
            this.normal.Active1 = GameObject.Find("InventoryMenuNormalActive1").GetComponent<Image> ();
            this.normal.Active2 = GameObject.Find("InventoryMenuNormalActive2").GetComponent<Image> ();
            this.normal.Active3 = GameObject.Find("InventoryMenuNormalActive3").GetComponent<Image> ();
            this.normal.Active4 = GameObject.Find("InventoryMenuNormalActive4").GetComponent<Image> ();
            this.normal.Active5 = GameObject.Find("InventoryMenuNormalActive5").GetComponent<Image> ();
            this.normal.Active6 = GameObject.Find("InventoryMenuNormalActive6").GetComponent<Image> ();
            this.normal.Fade1 = GameObject.Find("InventoryMenuNormalFade1").GetComponent<Image> ();
            this.normal.Fade2 = GameObject.Find("InventoryMenuNormalFade2").GetComponent<Image> ();
            this.normal.Fade3 = GameObject.Find("InventoryMenuNormalFade3").GetComponent<Image> ();
            this.normal.Fade4 = GameObject.Find("InventoryMenuNormalFade4").GetComponent<Image> ();
            this.normal.Fade5 = GameObject.Find("InventoryMenuNormalFade5").GetComponent<Image> ();
            this.normal.Fade6 = GameObject.Find("InventoryMenuNormalFade6").GetComponent<Image> ();

            // floating menu
            this.floatingMenu = GameObject.Find("InventoryMenuFloating");

            // The floating layout uses the same field set as normal, filled from the objects named
            // with the Floating prefix.
            this.floating.HeaderShirts = GameObject.Find("InventoryMenuFloatingHeaderShirts").GetComponent<Image> ();
            this.floating.Header2Shirts = GameObject.Find("InventoryMenuFloatingHeader2Shirts").GetComponent<Text> ();
            this.floating.HeaderStomach = GameObject.Find("InventoryMenuFloatingHeaderStomach").GetComponent<Image> ();
            this.floating.Header2Stomach = GameObject.Find("InventoryMenuFloatingHeader2Stomach").GetComponent<Text> ();
            this.floating.HeaderMagic = GameObject.Find("InventoryMenuFloatingHeaderMagic").GetComponent<Image> ();
            this.floating.Header2Magic = GameObject.Find("InventoryMenuFloatingHeader2Magic").GetComponent<Text> ();
            this.floating.HeaderMouth = GameObject.Find("InventoryMenuFloatingHeaderMouth").GetComponent<Image> ();
            this.floating.Header2Mouth = GameObject.Find("InventoryMenuFloatingHeader2Mouth").GetComponent<Text> ();
            this.floating.HeaderSkills = GameObject.Find("InventoryMenuFloatingHeaderSkills").GetComponent<Image> ();
            this.floating.Header2Skills = GameObject.Find("InventoryMenuFloatingHeader2Skills").GetComponent<Text> ();
            this.floating.HeaderFeet = GameObject.Find("InventoryMenuFloatingHeaderFeet").GetComponent<Image> ();
            this.floating.Header2Feet = GameObject.Find("InventoryMenuFloatingHeader2Feet").GetComponent<Text> ();

            this.floating.BoxShirts1 = GameObject.Find("InventoryMenuFloatingBoxShirts1").GetComponent<Image> ();
            this.floating.BoxShirts2 = GameObject.Find("InventoryMenuFloatingBoxShirts2").GetComponent<Image> ();
            this.floating.BoxStomach1 = GameObject.Find("InventoryMenuFloatingBoxStomach1").GetComponent<Image> ();
            this.floating.BoxStomach2 = GameObject.Find("InventoryMenuFloatingBoxStomach2").GetComponent<Image> ();
            this.floating.BoxStomach3 = GameObject.Find("InventoryMenuFloatingBoxStomach3").GetComponent<Image> ();
            this.floating.BoxStomach4 = GameObject.Find("InventoryMenuFloatingBoxStomach4").GetComponent<Image> ();
            this.floating.BoxStomach5 = GameObject.Find("InventoryMenuFloatingBoxStomach5").GetComponent<Image> ();
            this.floating.BoxMagic1 = GameObject.Find("InventoryMenuFloatingBoxMagic1").GetComponent<Image> ();
            this.floating.BoxMagic2 = GameObject.Find("InventoryMenuFloatingBoxMagic2").GetComponent<Image> ();
            this.floating.BoxMagic3 = GameObject.Find("InventoryMenuFloatingBoxMagic3").GetComponent<Image> ();
            this.floating.BoxMouth = GameObject.Find("InventoryMenuFloatingBoxMouth").GetComponent<Image> ();
            this.floating.BoxSkills1 = GameObject.Find("InventoryMenuFloatingBoxSkills1").GetComponent<Image> ();
            this.floating.BoxSkills2 = GameObject.Find("InventoryMenuFloatingBoxSkills2").GetComponent<Image> ();
            this.floating.BoxSkills3 = GameObject.Find("InventoryMenuFloatingBoxSkills3").GetComponent<Image> ();
            this.floating.BoxSkills4 = GameObject.Find("InventoryMenuFloatingBoxSkills4").GetComponent<Image> ();
            this.floating.BoxSkills5 = GameObject.Find("InventoryMenuFloatingBoxSkills5").GetComponent<Image> ();
            this.floating.BoxSkills6 = GameObject.Find("InventoryMenuFloatingBoxSkills6").GetComponent<Image> ();
            this.floating.BoxFeet = GameObject.Find("InventoryMenuFloatingBoxFeet").GetComponent<Image> ();

            // floating text
            this.floating.Icon1 = GameObject.Find("InventoryMenuFloatingIconSkills1").GetComponent<Image> ();
            this.floating.Icon2 = GameObject.Find("InventoryMenuFloatingIconSkills2").GetComponent<Image> ();
            this.floating.Icon3 = GameObject.Find("InventoryMenuFloatingIconSkills3").GetComponent<Image> ();
            this.floating.Icon4 = GameObject.Find("InventoryMenuFloatingIconSkills4").GetComponent<Image> ();
            this.floating.Icon5 = GameObject.Find("InventoryMenuFloatingIconSkills5").GetComponent<Image> ();
            this.floating.Icon6 = GameObject.Find("InventoryMenuFloatingIconSkills6").GetComponent<Image> ();
            this.floating.TextShirts1 = GameObject.Find("InventoryMenuFloatingTextShirts1").GetComponent<Text> ();
            this.floating.TextShirts2 = GameObject.Find("InventoryMenuFloatingTextShirts2").GetComponent<Text> ();
            this.floating.TextStomach1 = GameObject.Find("InventoryMenuFloatingTextStomach1").GetComponent<Text> ();
            this.floating.TextStomach2 = GameObject.Find("InventoryMenuFloatingTextStomach2").GetComponent<Text> ();
            this.floating.TextStomach3 = GameObject.Find("InventoryMenuFloatingTextStomach3").GetComponent<Text> ();
            this.floating.TextStomach4 = GameObject.Find("InventoryMenuFloatingTextStomach4").GetComponent<Text> ();
            this.floating.TextStomach5 = GameObject.Find("InventoryMenuFloatingTextStomach5").GetComponent<Text> ();
            this.floating.TextMagic1 = GameObject.Find("InventoryMenuFloatingTextMagic1").GetComponent<Text> ();
            this.floating.TextMagic2 = GameObject.Find("InventoryMenuFloatingTextMagic2").GetComponent<Text> ();
            this.floating.TextMagic3 = GameObject.Find("InventoryMenuFloatingTextMagic3").GetComponent<Text> ();
            this.floating.TextMouth = GameObject.Find("InventoryMenuFloatingTextMouth").GetComponent<Text> ();
            this.floating.TextSkills1 = GameObject.Find("InventoryMenuFloatingTextSkills1").GetComponent<Text> ();
            this.floating.TextSkills2 = GameObject.Find("InventoryMenuFloatingTextSkills2").GetComponent<Text> ();
            this.floating.TextSkills3 = GameObject.Find("InventoryMenuFloatingTextSkills3").GetComponent<Text> ();
            this.floating.TextSkills4 = GameObject.Find("InventoryMenuFloatingTextSkills4").GetComponent<Text> ();
            this.floating.TextSkills5 = GameObject.Find("InventoryMenuFloatingTextSkills5").GetComponent<Text> ();
            this.floating.TextSkills6 = GameObject.Find("InventoryMenuFloatingTextSkills6").GetComponent<Text> ();
            this.floating.TextFeet = GameObject.Find("InventoryMenuFloatingTextFeet").GetComponent<Text> ();
            this.floating.Active1 = GameObject.Find("InventoryMenuFloatingActive1").GetComponent<Image> ();
            this.floating.Active2 = GameObject.Find("InventoryMenuFloatingActive2").GetComponent<Image> ();
            this.floating.Active3 = GameObject.Find("InventoryMenuFloatingActive3").GetComponent<Image> ();
            this.floating.Active4 = GameObject.Find("InventoryMenuFloatingActive4").GetComponent<Image> ();
            this.floating.Active5 = GameObject.Find("InventoryMenuFloatingActive5").GetComponent<Image> ();
            this.floating.Active6 = GameObject.Find("InventoryMenuFloatingActive6").GetComponent<Image> ();
            this.floating.Fade1 = GameObject.Find("InventoryMenuFloatingFade1").GetComponent<Image> ();
            this.floating.Fade2 = GameObject.Find("InventoryMenuFloatingFade2").GetComponent<Image> ();
            this.floating.Fade3 = GameObject.Find("InventoryMenuFloatingFade3").GetComponent<Image> ();
            this.floating.Fade4 = GameObject.Find("InventoryMenuFloatingFade4").GetComponent<Image> ();
            this.floating.Fade5 = GameObject.Find("InventoryMenuFloatingFade5").GetComponent<Image> ();
            this.floating.Fade6 = GameObject.Find("InventoryMenuFloatingFade6").GetComponent<Image> ();

            // flags
            this.flags = GameObject.Find("InventoryMenuFlags");
            // Flag images are stored individually; Update enables each one from the matching
            // GotFlag game flag.
            this.flagRomania = GameObject.Find("InventoryMenuFlagRomania").GetComponent<Image>();
            this.flagAustralia = GameObject.Find("InventoryMenuFlagAustralia").GetComponent<Image>();
            this.flagMalaysia = GameObject.Find("InventoryMenuFlagMalaysia").GetComponent<Image>();
            this.flagRussia = GameObject.Find("InventoryMenuFlagRussia").GetComponent<Image>();
            this.flagUSA = GameObject.Find("InventoryMenuFlagUSA").GetComponent<Image>();
            this.flagChile = GameObject.Find("InventoryMenuFlagChile").GetComponent<Image>();
            this.flagMexico = GameObject.Find("InventoryMenuFlagMexico").GetComponent<Image>();
            this.flagJapan = GameObject.Find("InventoryMenuFlagJapan").GetComponent<Image>();

            // books
            this.books = GameObject.Find("InventoryMenuBooks");
            // Book images are numbered 1–8 here; Update assigns the book flags to them in reverse
            // order.
            this.book1 = GameObject.Find("InventoryMenuBook1").GetComponent<Image>();
            this.book2 = GameObject.Find("InventoryMenuBook2").GetComponent<Image>();
            this.book3 = GameObject.Find("InventoryMenuBook3").GetComponent<Image>();
            this.book4 = GameObject.Find("InventoryMenuBook4").GetComponent<Image>();
            this.book5 = GameObject.Find("InventoryMenuBook5").GetComponent<Image>();
            this.book6 = GameObject.Find("InventoryMenuBook6").GetComponent<Image>();
            this.book7 = GameObject.Find("InventoryMenuBook7").GetComponent<Image>();
            this.book8 = GameObject.Find("InventoryMenuBook8").GetComponent<Image>();

            // The model reference is stored last; up to here construction reads only the
            // parameter.
            this.model = model;
            Vector3 oldPosition = this.menuTransform.anchoredPosition;
            // Only y comes from the model; x keeps whatever the scene already set.
            this.menuTransform.anchoredPosition = new Vector2(oldPosition.x, model.currentY);
        }

        /// <summary>
        /// Re-activates the menu object every frame. It then, in order, interpolates the slide,
        /// places the cursor, writes the stat texts, fills one layout and plays any animation,
        /// shows the books and flags, and updates the hint cloud and completion text.
        /// </summary>
        public override void Update() {
            model.gm.uiManager.inventoryMenu.SetActive(true);

            // slide
            Vector3 oldPosition = this.menuTransform.anchoredPosition;
            // Time elapsed since the last fixed step. Divided by Time.fixedDeltaTime it gives the
            // fraction of the step that has passed. For example, 0.01 s into a 0.02 s step gives
            // 0.5 and draws the menu halfway between preY and currentY. Vector2.Lerp clamps the
            // fraction to 0..1.
            float interpolation = Time.time - Time.fixedTime;
            this.menuTransform.anchoredPosition = Vector2.Lerp(new Vector2(oldPosition.x, model.preY), new Vector2(oldPosition.x, model.currentY), interpolation / Time.fixedDeltaTime);
            // cursor
            Vector2 position = this.cursor.rectTransform.anchoredPosition;
            // Cursor coordinates are hand-placed per entry. The buttons share one spot in both
            // layouts, while each ability has separate normal and floating coordinates. A
            // selection with no case keeps the cursor where it already was.
            if (model.selection == Selection.RESUME) {
                position = new Vector2(490f, -371f);
            } else if (model.selection == Selection.OPTIONS) {
                position = new Vector2(490f, -321f);
            } else if (model.selection == Selection.SAVE_AND_QUIT) {
                position = new Vector2(490f, -419f);
            } else if (!model.IsFloatMode()) {
                if (model.selection == Selection.TUFFSTUFF) {
                    position = new Vector2(-790f, 221f);
                } else if (model.selection == Selection.UNPOPPABLE) {
                    position = new Vector2(-790f, 169f);
                } else if (model.selection == Selection.INFLATE_DEFLATE) {
                    position = new Vector2(-790f, 66f);
                } else if (model.selection == Selection.FLOAT_FALL) {
                    position = new Vector2(-790f, 18f);
                } else if (model.selection == Selection.STATIC_CLING) {
                    position = new Vector2(-790f, -35f);
                } else if (model.selection == Selection.SUPER_BOUNCE) {
                    position = new Vector2(-790f, -86f);
                } else if (model.selection == Selection.SONIC_BURST_PUNCH) {
                    position = new Vector2(-790f, -136f);
                } else if (model.selection == Selection.DRAW_MAGIC) {
                    position = new Vector2(-790f, -247f);
                } else if (model.selection == Selection.CHARGE_MAGIC) {
                    position = new Vector2(-790f, -295f);
                } else if (model.selection == Selection.MAGIC_COMPASS) {
                    position = new Vector2(-790f, -343f);
                } else if (model.selection == Selection.BREATH_FORCE) {
                    position = new Vector2(36f, 219f);
                } else if (model.selection == Selection.AIRBAG_FIST) {
                    position = new Vector2(36f, 102f);
                } else if (model.selection == Selection.FIREBALL) {
                    position = new Vector2(36f, 47f);
                } else if (model.selection == Selection.CRYSTAL) {
                    position = new Vector2(36f, -8f);
                } else if (model.selection == Selection.DEFENSE) {
                    position = new Vector2(36f, -64f);
                } else if (model.selection == Selection.THUNDER) {
                    position = new Vector2(36f, -115f);
                } else if (model.selection == Selection.MASABARUNE) {
                    position = new Vector2(36f, -171f);
                } else if (model.selection == Selection.PROPULSION_KICK) {
                    position = new Vector2(36f, -296f);
                }
            } else {
                if (model.selection == Selection.TUFFSTUFF) {
                    position = new Vector2(-840f, 261f);
                } else if (model.selection == Selection.UNPOPPABLE) {
                    position = new Vector2(-842f, 211f);
                } else if (model.selection == Selection.INFLATE_DEFLATE) {
                    position = new Vector2(-830f, 81f);
                } else if (model.selection == Selection.FLOAT_FALL) {
                    position = new Vector2(-832f, 33f);
                } else if (model.selection == Selection.STATIC_CLING) {
                    position = new Vector2(-834f, -16f);
                } else if (model.selection == Selection.SUPER_BOUNCE) {
                    position = new Vector2(-836f, -67f);
                } else if (model.selection == Selection.SONIC_BURST_PUNCH) {
                    position = new Vector2(-838f, -118f);
                } else if (model.selection == Selection.DRAW_MAGIC) {
                    position = new Vector2(-841f, -252f);
                } else if (model.selection == Selection.CHARGE_MAGIC) {
                    position = new Vector2(-840f, -298f);
                } else if (model.selection == Selection.MAGIC_COMPASS) {
                    position = new Vector2(-839f, -348f);
                } else if (model.selection == Selection.BREATH_FORCE) {
                    position = new Vector2(99f, 268f);
                } else if (model.selection == Selection.AIRBAG_FIST) {
                    position = new Vector2(82f, 106f);
                } else if (model.selection == Selection.FIREBALL) {
                    position = new Vector2(83f, 54f);
                } else if (model.selection == Selection.CRYSTAL) {
                    position = new Vector2(84f, 2f);
                } else if (model.selection == Selection.DEFENSE) {
                    position = new Vector2(85f, -48f);
                } else if (model.selection == Selection.THUNDER) {
                    position = new Vector2(86f, -100f);
                } else if (model.selection == Selection.MASABARUNE) {
                    position = new Vector2(87f, -166f);
                } else if (model.selection == Selection.PROPULSION_KICK) {
                    position = new Vector2(76f, -297f);
                }
            }
            this.cursor.rectTransform.anchoredPosition = position;
            // Re-enabled every frame because HandleAnimationFadeIn, which runs later in this
            // method, disables it while an animation plays.
            this.cursor.enabled = true;
            // health
            this.healthText.enabled = true;
            // Health is rounded to two decimals for display, and the cookie count includes
            // provisionalCookies. Every counter except health is shown only when its game-data
            // show flag is set, but its text is rewritten either way.
            this.healthText.text = Util.Localize("HEALTH") + " " + System.Math.Round(model.gm.gameData.health, 2) + "/" + model.gm.gameData.maxHealth;
            this.cookiesText.enabled = model.gm.gameData.showCookiesCount;
            this.cookiesText.text = Util.Localize("COOKIES") + " " + (model.gm.gameData.cookies + model.gm.gameData.provisionalCookies);
            this.heliumText.enabled = model.gm.gameData.showBalloonCount;
            this.heliumText.text = Util.Localize("HELIUM") + " " + model.gm.gameData.balloons + "/" + model.gm.gameData.maxBalloons;
            this.magicText.enabled = model.gm.gameData.showMagicMeter;
            this.magicText.text = Util.Localize("MAGIC") + " " + model.gm.gameData.mp + "/" + model.gm.gameData.maxMp;

            // Hides the unused layout with zero scale rather than deactivation, then fills the
            // shown one. UpdateLayout must run before HandleAnimationFadeIn, because the latter
            // overrides UpdateLayout's alpha and Active choices for this frame.
            if (model.IsFloatMode()) {
                // floating menu
                this.normalMenu.transform.localScale = new Vector3(0f, 0f, 0f);
                this.floatingMenu.transform.localScale = new Vector3(1f, 1f, 1f);
                UpdateLayout(this.floating);
                HandleAnimationFadeIn (this.floating);
            } else {
                // normal menu
                this.normalMenu.transform.localScale = new Vector3(1f, 1f, 1f);
                this.floatingMenu.transform.localScale = new Vector3(0f, 0f, 0f);
                UpdateLayout(this.normal);
                HandleAnimationFadeIn (this.normal);
            }


            if (model.ShowBooks()) {
                this.books.transform.localScale = new Vector3(1f, 1f, 1f);
                // Book images are numbered in reverse of the flag list: book8 follows GotSkyBookJ
                // and book1 follows GotSkyBookW.
                this.book8.enabled = model.gm.gameData.IsFlagSet("GotSkyBookJ");
                this.book7.enabled = model.gm.gameData.IsFlagSet("GotSkyBookL");
                this.book6.enabled = model.gm.gameData.IsFlagSet("GotSkyBookM");
                this.book5.enabled = model.gm.gameData.IsFlagSet("GotSkyBookP1");
				this.book4.enabled = model.gm.gameData.IsFlagSet("GotSkyBookP2");
                this.book3.enabled = model.gm.gameData.IsFlagSet("GotSkyBookS");
                this.book2.enabled = model.gm.gameData.IsFlagSet("GotSkyBookU");
                this.book1.enabled = model.gm.gameData.IsFlagSet("GotSkyBookW");
            } else {
                this.books.transform.localScale = new Vector3(0f, 0f, 0f);
            }
            if (model.ShowFlags()) {
                this.flags.transform.localScale = new Vector3(1f, 1f, 1f);
                this.flagMalaysia.enabled = model.gm.gameData.IsFlagSet("GotFlagMalaysia");
                this.flagRussia.enabled = model.gm.gameData.IsFlagSet("GotFlagRussia");
                this.flagRomania.enabled = model.gm.gameData.IsFlagSet("GotFlagRomania");
                this.flagUSA.enabled = model.gm.gameData.IsFlagSet("GotFlagUSA");
				this.flagMexico.enabled = model.gm.gameData.IsFlagSet("GotFlagMexico");
                this.flagChile.enabled = model.gm.gameData.IsFlagSet("GotFlagChile");
                this.flagAustralia.enabled = model.gm.gameData.IsFlagSet("GotFlagAustralia");
                this.flagJapan.enabled = model.gm.gameData.IsFlagSet("GotFlagJapan");
            } else {
                this.flags.transform.localScale = new Vector3(0f, 0f, 0f);
            }

			// The info hint shows when either column has a known entry, which is exactly when OnY
			// can open something. The placeholder in the localized text is replaced with the
			// button bound to the Sonic Burst Punch control.
			this.pressForInfoText.enabled = (!model.LeftColumnInvalid() || !model.RightColumnInvalid());
			this.pressForInfoText.text = Util.Localize("PRESS.FOR.INFO").Replace("{Sonic Burst Punch}", ControlsUtil.SimplifyButtonName(ControlsUtil.GetButtonName(model.gm, "Sonic Burst Punch")));

            // The hint text is fetched from the game master every frame, so it follows any change
            // while the menu is open.
            this.cloudText.text = model.gm.GetHintText();

            // The cloud is hidden for the whole unlock animation. Otherwise both the cloud image
            // and its text take model.cloudAlpha and keep their own RGB.
            this.cloudText.enabled = (model.animationSelection == null);
            this.cloud.enabled = this.cloudText.enabled;
            if (this.cloudText.enabled) {
                this.cloud.color = new Color(this.cloud.color.r, this.cloud.color.g, this.cloud.color.b, model.cloudAlpha);
                this.cloudText.color = new Color(this.cloudText.color.r, this.cloudText.color.g, this.cloudText.color.b, model.cloudAlpha);
            }

            // Completion is visible only after the BeatGame flag is set, though the percentage is
            // computed every frame.
            this.completionText.enabled = model.gm.gameData.IsFlagSet("BeatGame");
            int completionPercentage = model.gm.gameData.GetCompletionPercentage();
            this.completionText.text = Util.Localize("GAME.COMPLETION") + " " + completionPercentage + " %";
        }

        /// <summary>
        /// Sets one layout's visibility from game data alone. A group header and its Header2 text
        /// show when any entry in the group is known, and each entry's box and text show when that
        /// entry is known. Skill rows also get an icon and exactly one of Active (the current
        /// action) or Fade (any other action); an unknown skill shows neither. The two-tier entries
        /// switch their label to the higher tier when it is known.
        /// </summary>
        private void UpdateLayout(AbilitiesLayout layout) {
            GameData gameData = model.gm.gameData;

            // ========== headers ==========
            // left column headers
            layout.HeaderShirts.enabled = gameData.KnowsTuffStuff() || gameData.KnowsTufferStuff() || gameData.KnowsUnpoppable();
            layout.Header2Shirts.enabled = layout.HeaderShirts.enabled;
            // The stomach header also counts the CAN_SWITCH float ability, which is read from
            // floatAbility rather than from a Knows call.
            layout.HeaderStomach.enabled = gameData.floatAbility == GameData.FloatAbilitiesEnum.CAN_SWITCH || gameData.KnowsFloatFall() || gameData.KnowsStaticCling() || gameData.KnowsSuperBounce() || gameData.KnowsSonicBurstPunch();
            layout.Header2Stomach.enabled = layout.HeaderStomach.enabled;
            layout.HeaderMagic.enabled = gameData.KnowsDrawMagic() || gameData.KnowsChargeMagic() || gameData.KnowsMagicCompass();
            layout.Header2Magic.enabled = layout.HeaderMagic.enabled;
            // right column headers
            layout.HeaderMouth.enabled = gameData.KnowsBreathForce();
            layout.Header2Mouth.enabled = layout.HeaderMouth.enabled;
            layout.HeaderSkills.enabled = gameData.knowsPunch || gameData.KnowsFireball() || gameData.KnowsCrystal() || gameData.KnowsDefense() || gameData.KnowsThunder() || gameData.KnowsSword();
            layout.Header2Skills.enabled = layout.HeaderSkills.enabled;
            layout.HeaderFeet.enabled = gameData.KnowsPropulsionKick();
            layout.Header2Feet.enabled = layout.HeaderFeet.enabled;

            // ========== shirt abilities ==========
            // tuffstuff
            layout.BoxShirts1.enabled = gameData.KnowsTufferStuff() || gameData.KnowsTuffStuff();
            layout.TextShirts1.enabled = gameData.KnowsTufferStuff() || gameData.KnowsTuffStuff();
            // The label shows the higher tier when TufferStuff is known; the box appears for
            // either tier.
            layout.TextShirts1.text = gameData.KnowsTufferStuff() ? Util.Localize("INVENTORY.TUFFERSTUFF") : Util.Localize("INVENTORY.TUFFSTUFF");
            // unpoppable
            layout.BoxShirts2.enabled = gameData.KnowsUnpoppable();
            layout.TextShirts2.enabled = gameData.KnowsUnpoppable();

            // ========== stomach abilities ==========
            // inflate/deflate
            layout.BoxStomach1.enabled = gameData.floatAbility == GameData.FloatAbilitiesEnum.CAN_SWITCH;
            layout.TextStomach1.enabled = gameData.floatAbility == GameData.FloatAbilitiesEnum.CAN_SWITCH;
            // floatfall
            layout.BoxStomach2.enabled = gameData.KnowsFloatFall();
            layout.TextStomach2.enabled = gameData.KnowsFloatFall();
            // staticcling
            layout.BoxStomach3.enabled = gameData.KnowsStaticCling();
            layout.TextStomach3.enabled = gameData.KnowsStaticCling();
            // super bounce
            layout.BoxStomach4.enabled = gameData.KnowsSuperBounce();
            layout.TextStomach4.enabled = gameData.KnowsSuperBounce();
            // sonic burst punch
            layout.BoxStomach5.enabled = gameData.KnowsSonicBurstPunch();
            layout.TextStomach5.enabled = gameData.KnowsSonicBurstPunch();

            // ========== magic abilities ==========
            // DrawMagic
            layout.BoxMagic1.enabled = gameData.KnowsDrawMagic();
            layout.TextMagic1.enabled = gameData.KnowsDrawMagic();
            // ChargeMagic
            layout.BoxMagic2.enabled = gameData.KnowsChargeMagic();
            layout.TextMagic2.enabled = gameData.KnowsChargeMagic();
            // MagicCompass
            layout.BoxMagic3.enabled = gameData.KnowsMagicCompass();
            layout.TextMagic3.enabled = gameData.KnowsMagicCompass();

            // ========== mouth abilities ==========
            // BreathForce
            layout.BoxMouth.enabled = gameData.KnowsBreathForce();
            layout.TextMouth.enabled = gameData.KnowsBreathForce();

            // ========== feet abilities ==========
            // PropulsionKick
            layout.BoxFeet.enabled = gameData.KnowsPropulsionKick();
            layout.TextFeet.enabled = gameData.KnowsPropulsionKick();

            // ========== shoulders abilities ==========
            // AirbagFist
            layout.BoxSkills1.enabled = gameData.knowsPunch || gameData.KnowsAirbagFist();
            layout.TextSkills1.enabled = gameData.knowsPunch || gameData.KnowsAirbagFist();
            // The fist row counts as known with the plain punch too. Its label names the punch
            // until KnowsAirbagFist is true.
            layout.TextSkills1.text = gameData.KnowsAirbagFist() ? Util.Localize("INVENTORY.AIRBAG.FIST") : Util.Localize("INVENTORY.PUNCH");
            layout.Icon1.enabled = gameData.knowsPunch || gameData.KnowsAirbagFist();
            // For a known skill, Active and Fade are complementary: exactly one of the two is
            // enabled, decided by whether this skill is the current action.
            layout.Active1.enabled = (gameData.knowsPunch || gameData.KnowsAirbagFist()) && gameData.currentAction == GameData.ActionEnum.FIST;
            layout.Fade1.enabled = (gameData.knowsPunch || gameData.KnowsAirbagFist()) && !(gameData.currentAction == GameData.ActionEnum.FIST);
            // fireball
            layout.BoxSkills2.enabled = gameData.KnowsFireball();
            layout.TextSkills2.enabled = gameData.KnowsFireball();
            layout.Icon2.enabled = gameData.KnowsFireball();
            layout.Active2.enabled = gameData.KnowsFireball() && gameData.currentAction == GameData.ActionEnum.FIREBALL;
            layout.Fade2.enabled = gameData.KnowsFireball() && !(gameData.currentAction == GameData.ActionEnum.FIREBALL);
            // crystal
            layout.BoxSkills3.enabled = gameData.KnowsCrystal();
            layout.TextSkills3.enabled = gameData.KnowsCrystal();
            layout.Icon3.enabled = gameData.KnowsCrystal();
            layout.Active3.enabled = gameData.KnowsCrystal() && gameData.currentAction == GameData.ActionEnum.CRYSTAL;
            layout.Fade3.enabled = gameData.KnowsCrystal() && !(gameData.currentAction == GameData.ActionEnum.CRYSTAL);
            // defense
            layout.BoxSkills4.enabled = gameData.KnowsDefense();
            layout.TextSkills4.enabled = gameData.KnowsDefense();
            layout.Icon4.enabled = gameData.KnowsDefense();
            layout.Active4.enabled = gameData.KnowsDefense() && gameData.currentAction == GameData.ActionEnum.DEFENSE;
            layout.Fade4.enabled = gameData.KnowsDefense() && !(gameData.currentAction == GameData.ActionEnum.DEFENSE);
            // thunder
            layout.BoxSkills5.enabled = gameData.KnowsThunder();
            layout.TextSkills5.enabled = gameData.KnowsThunder();
            layout.Icon5.enabled = gameData.KnowsThunder();
            layout.Active5.enabled = gameData.KnowsThunder() && gameData.currentAction == GameData.ActionEnum.THUNDER;
            layout.Fade5.enabled = gameData.KnowsThunder() && !(gameData.currentAction == GameData.ActionEnum.THUNDER);
            // masabarune
            layout.BoxSkills6.enabled = gameData.KnowsSword();
            layout.TextSkills6.enabled = gameData.KnowsSword();
            // The sword row appears with KnowsSword; the label switches to the master name only
            // when KnowsMasterSword is true.
            layout.TextSkills6.text = gameData.KnowsMasterSword() ? Util.Localize("INVENTORY.MASTER.BARUNE") : Util.Localize("INVENTORY.MASABARUNE");
            layout.Icon6.enabled = gameData.KnowsSword();
            layout.Active6.enabled = gameData.KnowsSword() && gameData.currentAction == GameData.ActionEnum.SWORD;
            layout.Fade6.enabled = gameData.KnowsSword() && !(gameData.currentAction == GameData.ActionEnum.SWORD);
        }

        /// <summary>
        /// Plays the unlock animation for model.animationSelection on top of the layout
        /// UpdateLayout just wrote. The key selects which widgets fade in. The method also advances
        /// the model's animation clock, which FixedUpdate reads to close the menu at 120. Skill
        /// rows fade their icon and Active image too; other rows fade only box and text.
        /// </summary>
        private void HandleAnimationFadeIn(AbilitiesLayout layout) {
            if (model.animationSelection == null) {
                return;
            }

            // item to be animated
            Image toAnimate = null;
            Text toAnimateText = null;
            Image toAnimateIcons = null;
            Image toAnimateActive = null;

            // Keys are exact strings, some containing spaces. An unmatched key leaves all four
            // targets null, so nothing fades, but the cursor and Active images are still hidden.
            if (model.animationSelection == "PUNCH") {
                toAnimate = layout.BoxSkills1;
                toAnimateText = layout.TextSkills1;
                toAnimateIcons = layout.Icon1;
                toAnimateActive = layout.Active1;
            } else if (model.animationSelection == "INFLATE") {
                toAnimate = layout.BoxStomach1;
                toAnimateText = layout.TextStomach1;
            } else if (model.animationSelection == "UNPOPPABLE") {
                toAnimate = layout.BoxShirts2;
                toAnimateText = layout.TextShirts2;
            } else if (model.animationSelection == "TUFFSTUFF") {
                toAnimate = layout.BoxShirts1;
                toAnimateText = layout.TextShirts1;
            } else if (model.animationSelection == "FIREBALL") {
                toAnimate = layout.BoxSkills2;
                toAnimateText = layout.TextSkills2;
                toAnimateIcons = layout.Icon2;
                toAnimateActive = layout.Active2;
            } else if (model.animationSelection == "SUPER BOUNCE") {
                toAnimate = layout.BoxStomach4;
                toAnimateText = layout.TextStomach4;
            } else if (model.animationSelection == "CHARGE MAGIC") {
                toAnimate = layout.BoxMagic2;
                toAnimateText = layout.TextMagic2;
            } else if (model.animationSelection == "PROPULSION KICK") {
                toAnimate = layout.BoxFeet;
                toAnimateText = layout.TextFeet;
            } else if (model.animationSelection == "FLOAT FALL") {
                toAnimate = layout.BoxStomach2;
                toAnimateText = layout.TextStomach2;
            } else if (model.animationSelection == "CRYSTAL") {
                toAnimate = layout.BoxSkills3;
                toAnimateText = layout.TextSkills3;
                toAnimateIcons = layout.Icon3;
                toAnimateActive = layout.Active3;
            } else if (model.animationSelection == "DEFENSE") {
                toAnimate = layout.BoxSkills4;
                toAnimateText = layout.TextSkills4;
                toAnimateIcons = layout.Icon4;
                toAnimateActive = layout.Active4;
            } else if (model.animationSelection == "STATIC CLING") {
                toAnimate = layout.BoxStomach3;
                toAnimateText = layout.TextStomach3;
            } else if (model.animationSelection == "THUNDER") {
                toAnimate = layout.BoxSkills5;
                toAnimateText = layout.TextSkills5;
                toAnimateIcons = layout.Icon5;
                toAnimateActive = layout.Active5;
            } else if (model.animationSelection == "MASABARUNE") {
                toAnimate = layout.BoxSkills6;
                toAnimateText = layout.TextSkills6;
                toAnimateIcons = layout.Icon6;
                toAnimateActive = layout.Active6;
            } else if (model.animationSelection == "DRAW MAGIC") {
                toAnimate = layout.BoxMagic1;
                toAnimateText = layout.TextMagic1;
            } else if (model.animationSelection == "MAGIC COMPASS") {
                toAnimate = layout.BoxMagic3;
                toAnimateText = layout.TextMagic3;
            } else if (model.animationSelection == "BREATH FORCE") {
                toAnimate = layout.BoxMouth;
                toAnimateText = layout.TextMouth;
            } else if (model.animationSelection == "SONIC BURST PUNCH") {
                toAnimate = layout.BoxStomach5;
                toAnimateText = layout.TextStomach5;
            }

            // The clock runs only after the menu has finished sliding in, so the fade starts when
            // the menu is in place.
            if (model.currentY == model.targetY) {
                // The 15–20 window spans several frames; the IsGlobalSound2Playing check keeps the
                // sound from starting again inside it.
                if (model.animationFrame > 15 && model.animationFrame < 20 && !model.gm.soundManager.IsGlobalSound2Playing()) {
                    // play sound once
                    model.gm.soundManager.PlayGlobalSound2 (model.gm.soundManager.dramaSound, 1f, 1f, 0.8f, 0.8f);
                }
                
                float frameMultiplier = Time.deltaTime / Time.fixedDeltaTime;
                // Adding the frame-to-fixed-step ratio counts time in fixed steps whatever the
                // frame rate. With 0.01 s frames and a 0.02 s step, each frame adds 0.5.
                model.animationFrame += frameMultiplier;
            }
            float currentAlpha = 1f;
            // Alpha stays 0 through frame 15 and then follows (frame − 20) / 40. That gives about
            // −0.1 at frame 16, 0 at 20, 0.5 at 40 and 0.875 at 55, and alpha is 1 from just after
            // 55 onward.
            if (model.animationFrame > 15 && model.animationFrame <= 55) {
                currentAlpha = (model.animationFrame - 20f) / 40f;
            } else if (model.animationFrame <= 15) {
                currentAlpha = 0f;
            }
            
            if (toAnimate != null) {
                toAnimate.color = new Color (toAnimate.color.r, toAnimate.color.g, toAnimate.color.b, currentAlpha);
            }
            if (toAnimateText != null) {
                // Text, icon and Active take their RGB from the box image, so only the alpha is
                // shared and all four end up with the box's tint.
                toAnimateText.color = new Color (toAnimate.color.r, toAnimate.color.g, toAnimate.color.b, currentAlpha);
            }
            if (toAnimateIcons != null) {
                toAnimateIcons.color = new Color (toAnimate.color.r, toAnimate.color.g, toAnimate.color.b, currentAlpha);
            }
            if (toAnimateActive != null) {
                toAnimateActive.color = new Color (toAnimate.color.r, toAnimate.color.g, toAnimate.color.b, currentAlpha);
            }
            // hide cursor during animation
            cursor.enabled = false;
            // hide actives
            if (toAnimateActive != layout.Active1) {
                // Every Active image except the animated row's is hidden, overriding UpdateLayout,
                // so only the new skill's Active marker can show during the animation.
                layout.Active1.enabled = false;
            }
            if (toAnimateActive != layout.Active2) {
                layout.Active2.enabled = false;
            }
            if (toAnimateActive != layout.Active3) {
                layout.Active3.enabled = false;
            }
            if (toAnimateActive != layout.Active4) {
                layout.Active4.enabled = false;
            }
            if (toAnimateActive != layout.Active5) {
                layout.Active5.enabled = false;
            }
            if (toAnimateActive != layout.Active6) {
                layout.Active6.enabled = false;
            }

        }
    }

    /// <summary>
    /// References to one layout's widgets, grouped by body region: a header image and Header2 text
    /// per group, then a Box and Text per entry. Index 1..6 of BoxSkills, TextSkills, Icon, Active
    /// and Fade refers to the same rows: fist, fireball, crystal, defense, thunder and masabarune.
    /// Because the struct holds only references, every copy points at the same UI objects.
    /// </summary>
    public struct AbilitiesLayout {
        public Image HeaderShirts, HeaderStomach, HeaderMagic, HeaderMouth, HeaderSkills, HeaderFeet;
        public Text Header2Shirts, Header2Stomach, Header2Magic, Header2Mouth, Header2Skills, Header2Feet;
        public Image BoxShirts1, BoxShirts2;
        public Image BoxStomach1, BoxStomach2, BoxStomach3, BoxStomach4, BoxStomach5;
        public Image BoxMagic1, BoxMagic2, BoxMagic3;
        public Image BoxMouth;
        public Image BoxSkills1, BoxSkills2, BoxSkills3, BoxSkills4, BoxSkills5, BoxSkills6;
        public Image BoxFeet;
        public Image Icon1, Icon2, Icon3, Icon4, Icon5, Icon6;
        public Image Active1, Active2, Active3, Active4, Active5, Active6;
        public Image Fade1, Fade2, Fade3, Fade4, Fade5, Fade6;
        public Text TextShirts1, TextShirts2;
        public Text TextStomach1, TextStomach2, TextStomach3, TextStomach4, TextStomach5;
        public Text TextMagic1, TextMagic2, TextMagic3;
        public Text TextMouth;
        public Text TextSkills1, TextSkills2, TextSkills3, TextSkills4, TextSkills5, TextSkills6;
        public Text TextFeet;
    }
}
