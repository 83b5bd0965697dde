// Common はDaldeRexの旧名です。
global using Common = DaldeRex;
