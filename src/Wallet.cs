/*
 * Holds an integer balance capped at maxBalance and notifies subscribers of each change. Deposit
 * first lets pre-deposit handlers rewrite the amount by reference, then trims it to fit the cap.
 * Withdrawals never take the balance below zero: Withdraw fails outright, while WithdrawIfAny
 * takes what remains.
 */
using System;

[System.Serializable]
public class Wallet {
    public int balance = 0;
    public int maxBalance = 0;
    public delegate void WithdrawEventHandler(int amount);
    public delegate void DepositEventHandler(int amount);
    public WithdrawEventHandler withdrawEventHandlers;
    public DepositEventHandler depositEventHandlers;
    //Called before a deposit event; meant to affect a deposit amount with item effects
    public delegate void PreDepositEventHandler(ref int amount);
    public PreDepositEventHandler preDepositEventHandlers;

    public Wallet(int newBalance, int newMaxBalance) {
        balance = newBalance;
        maxBalance = newMaxBalance;
    }

    public virtual bool Withdraw(int withdrawAmount) {
        // All-or-nothing: e.g. with balance 30, withdrawing 50 fails and the balance stays 30.
        if (balance - withdrawAmount < 0) {
            return false;
        }
        balance -= withdrawAmount;
        AnnounceWithdrawEvent(withdrawAmount);
        return true;
    }

    //Withdraw if there's any balance at all; withdraws all of it if withdrawAmount > balance
    public virtual bool WithdrawIfAny(int withdrawAmount) {
        if (balance > 0) {
            withdrawAmount = Math.Min(balance, withdrawAmount);
            balance -= withdrawAmount;
            AnnounceWithdrawEvent(withdrawAmount);
            return true;
        }
        return false;
    }

    public virtual bool Deposit(int depositAmount) {
        AnnouncePreDepositEvent(ref depositAmount);
        // A full wallet rejects the deposit and raises no deposit event, though pre-deposit
        // handlers have already run.
        if (balance == maxBalance) {
            return false;
        }
        // Trims to the room left: with balance 990 and cap 999, a deposit of 20 becomes 9, and the
        // event reports 9.
        if (balance + depositAmount > maxBalance) {
            depositAmount -= (balance + depositAmount) - maxBalance;
        }
        balance += depositAmount;
        AnnounceDepositEvent(depositAmount);
        return true;
    }

    public void AnnounceWithdrawEvent(int amount) {
        if (withdrawEventHandlers != null) {
            withdrawEventHandlers(amount);
        }
    }
    public void AnnounceDepositEvent(int amount) {
        if (depositEventHandlers != null) {
            depositEventHandlers(amount);
        }
    }
    public void AnnouncePreDepositEvent(ref int amount) {
        if (preDepositEventHandlers != null) {
            preDepositEventHandlers(ref amount);
        }
    }
}
